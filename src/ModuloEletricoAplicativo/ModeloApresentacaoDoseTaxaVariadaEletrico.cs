/*
 * Shows a set of polygons, each carrying a value in Coluna1, as a colour-graded map and a per-band
 * summary table. OnRunStarting builds a six-colour legend over the lowest-to-highest value and
 * attaches it to the input. It then publishes the input through ImportedPolygonos and sets the
 * minimum, mean and maximum. Next it calls GenerateDataForHistogram, which needs that legend and
 * collection already set, to fill DefaultInfoList, and then bumps ForceVistaAerea. The
 * VoltarTelaDoseTeorica command pops this model off the navigation stack.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Legends;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;

	public class ModeloApresentacaoDoseTaxaVariadaEletrico : PresentationModelBase<InformacaoShapePoligono, Void>
	{
		private readonly NavigationController navigationController;

		/// <summary>
		/// Null until the first run that has polygons, which GenerateDataForHistogram checks. Each
		/// such run replaces it, so band counters from an earlier input are not reused.
		/// </summary>
		private LegendaCustomColorStrategy legendaCustomStrategy = null;

		public ObservableCollection<string> TitleList { get; } = new() {"kg/ha", "ha", "%"};
		
		private int _ForceVistaAerea;
		private ICommand _VoltarTelaDoseTeorica;
		private ObservableCollection<float> _DadosSelecionadosMapa;
		private float _DadoSensorMaximo;
		private float _DadoSensorMinimo;
		private float _DadoSensorMedia;
		private int _QuantidadeMaximaGeometriasKdTree = 1000;
		private ObservableCollection<DefaultSubtitleTemp> _DefaultInfoList = new ObservableCollection<DefaultSubtitleTemp>();

		public ModeloApresentacaoDoseTaxaVariadaEletrico(
			Maquina.Controladores.ModeloAplicacao.Fertil.
				ModeloAplicacaoControlador.
				ModeloAplicacaoControladorFertilMotorEletrico
				modeloAplicacaoControladorFertilMotorEletrico,
			NavigationController navigationController)
		{
			ModeloAplicacaoControladorFertilMotorEletrico = modeloAplicacaoControladorFertilMotorEletrico;
			this.navigationController = navigationController;
			VoltarTelaDoseTeorica = new SynchronizedCommand(ChamarTelaDoseTeorica);
			ImportedPolygonos = new ObservableCollection<InformacaoShapePoligono>();
			DadosSelecionadosMapa = new ObservableCollection<float>();
		}

		public int ForceVistaAerea
		{
			get => _ForceVistaAerea;
			set
			{
				if (_ForceVistaAerea == value) return;
				_ForceVistaAerea = value;
				OnPropertyChanged(nameof(ForceVistaAerea));
			}
		}

		public ICommand VoltarTelaDoseTeorica
		{
			get => _VoltarTelaDoseTeorica;
			set
			{
				if (Equals(_VoltarTelaDoseTeorica, value)) return;
				_VoltarTelaDoseTeorica = value;
				OnPropertyChanged(nameof(VoltarTelaDoseTeorica));
			}
		}

		public ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico { get; }

		public ObservableCollection<float> DadosSelecionadosMapa
		{
			get => _DadosSelecionadosMapa;
			set
			{
				if (Equals(_DadosSelecionadosMapa, value)) return;
				_DadosSelecionadosMapa = value;
				OnPropertyChanged(nameof(DadosSelecionadosMapa));
			}
		}

		public float DadoSensorMaximo
		{
			get => _DadoSensorMaximo;
			set
			{
				if (_DadoSensorMaximo == value) return;
				_DadoSensorMaximo = value;
				OnPropertyChanged(nameof(DadoSensorMaximo));
			}
		}

		public float DadoSensorMinimo
		{
			get => _DadoSensorMinimo;
			set
			{
				if (_DadoSensorMinimo == value) return;
				_DadoSensorMinimo = value;
				OnPropertyChanged(nameof(DadoSensorMinimo));
			}
		}

		public float DadoSensorMedia
		{
			get => _DadoSensorMedia;
			set
			{
				if (_DadoSensorMedia == value) return;
				_DadoSensorMedia = value;
				OnPropertyChanged(nameof(DadoSensorMedia));
			}
		}

		public int QuantidadeMaximaGeometriasKdTree
		{
			get => _QuantidadeMaximaGeometriasKdTree;
			set
			{
				if (_QuantidadeMaximaGeometriasKdTree == value) return;
				_QuantidadeMaximaGeometriasKdTree = value;
				OnPropertyChanged(nameof(QuantidadeMaximaGeometriasKdTree));
			}
		}

		public ObservableCollection<InformacaoShapePoligono> ImportedPolygonos { get; }

		public ObservableCollection<DefaultSubtitleTemp> DefaultInfoList
		{
			get => _DefaultInfoList;
			private set
			{
				if(Equals(_DefaultInfoList, value)) return;
				_DefaultInfoList = value;
				OnPropertyChanged(nameof(DefaultInfoList));
			}
		}

		protected override Task OnRunStarting(InformacaoShapePoligono input)
		{
			// Cleared first so only the current input is shown. With an empty input, the
			// collection stays empty but the legend, statistics and DefaultInfoList from the
			// previous run are kept.
			ImportedPolygonos.Clear();

			if (input.Poligonos.Count != 0)
			{
				var max = input.Poligonos.Max(x => x.Coluna1);
				var min = input.Poligonos.Min(x => x.Coluna1);
				
				// Built from the six colours and the range min to max. The same instance is handed
				// to the input below, so the map and the summary table read the same bands.
				legendaCustomStrategy = new LegendaCustomColorStrategy(
					new []
					{
						new Color(117, 206, 39),
						new Color(59, 91, 16),
						new Color(255, 193, 64),
						new Color(255, 164, 1),
						new Color(246, 114, 0),
						new Color(226, 6, 19)
					}, min, max, 1, new Paint(0f, Colors.Transparent));

				input.Legenda = legendaCustomStrategy;
					
				QuantidadeMaximaGeometriasKdTree = input.Poligonos.Count;
				ImportedPolygonos.Add(input);
				DadoSensorMinimo = input.Poligonos.Min(x => x.Coluna1);
				DadoSensorMedia = input.Poligonos.Average(x => x.Coluna1);
				DadoSensorMaximo = input.Poligonos.Max(x => x.Coluna1);
				GenerateDataForHistogram();
				// Incremented rather than set, so the value always changes and PropertyChanged
				// fires on every non-empty run.
				ForceVistaAerea++;
			}
			return Task.CompletedTask;
		}

		protected override Task OnRunFinishing()
		{
			return Task.CompletedTask;
		}
		
		private async Task ChamarTelaDoseTeorica()
		{
			await navigationController.PopAsync(this).WithSync();
		}
		
		/// <summary>
		/// Gera informacoes sobre a distrubuicao das amsotras dentro das legendas do custom color strategy.
		/// </summary>
		private void GenerateDataForHistogram()
		{
			// The guard matters because the method reads the first imported input and its first
			// polygon. The caller only gets here with at least one polygon.
			if (legendaCustomStrategy is null || ImportedPolygonos.Count==0) return;
			var nuvem = ImportedPolygonos[0].Poligonos[0].Poligono;
			// The UTM zone comes from the first point of the first polygon and is used for every
			// polygon, so all areas are measured in metres in one projection.
			var zone = new UtmZoneRelative(nuvem[0]);
			
			// Sum of the projected polygon areas in square metres. Despite the name, it becomes
			// hectares only after the division by 10000 below.
			var areaHectare = (float)ImportedPolygonos[0].Poligonos
				.Sum(y =>
				{
					var p = y.Poligono;
					return new Mathematics.Model.Geometry.DoublePrecision.Polygon2D(p.GeoPolyLine2D.Points
						.Select(z => zone.ConvertGeoToUtm(z).Value).ToArray()).Area();
				});

			foreach (var poligono in ImportedPolygonos[0].Poligonos)
			{
				var coletaDadoSensor = poligono.Coluna1;
				// Each polygon adds one to the count of the band its value falls into.
				legendaCustomStrategy.Legendas[GetIniAndEndValueIndex(coletaDadoSensor)].Quantity++;
			}
			
			var sum = legendaCustomStrategy.Legendas.Aggregate(0f, (current, legenda) => current + legenda.Quantity);
			var list = new ObservableCollection<DefaultSubtitleTemp>();
			foreach (var add in legendaCustomStrategy.Legendas)
			{
				// Porcentual is a share of the polygon count, not of the area. Example: 4 polygons
				// covering 30000 m² with 1 in this band give 0.25, an area of 30000*0.25/10000 =
				// 0.75, which rounds to 1 ha, and 25 %.
				add.Porcentual = add.Quantity / sum;
				// The colour is written as #AARRGGBB hex. A band whose MaxValue is float.MaxValue
				// is shown with a null upper bound, meaning it has none.
				list.Add(new DefaultSubtitleTemp($"#{add.Color.Alpha:X2}{add.Color.Red:X2}{add.Color.Green:X2}{add.Color.Blue:X2}", float.Round((float)add.MinValue),(Math.Abs(add.MaxValue - float.MaxValue) > 0.01f)?float.Round((float)add.MaxValue):null,float.Round(areaHectare*add.Porcentual/10000), float.Round(add.Porcentual*100)));
			}

			DefaultInfoList = list;
		}

		private int GetIniAndEndValueIndex(float value)
		{
			// Returns the first band with MinValue <= value < MaxValue. A value that fits no band,
			// such as one equal to the top band's MaxValue, is counted in the last band.
			for (int i = 0; i < legendaCustomStrategy.Legendas.Count; i++)
			{
				if (value >= legendaCustomStrategy.Legendas[i].MinValue &&
				    value < legendaCustomStrategy.Legendas[i].MaxValue)
				{
					return i;
				}
			}

			return legendaCustomStrategy.Legendas.Count - 1;
		}
	}
