/*
 * Shows up to three product dose maps, built from shapefile polygons, on a 3D map view, and
 * reports the dose and color at the point the user taps. Every map operation is a message sent
 * over the bus, and the identities it returns are kept in per-map arrays of length three, all
 * indexed by the same map slot, with selected marking the visible one. OnRunStarting stores the
 * three configurations. Assigning Mapa3DInterface then registers the map, sets up the camera and
 * runs ImportarMapa, which builds a hidden layer, legend, KD-tree, dose list, bounds and area
 * breakdown for each non-empty slot. ImportarMapa ends by calling SelectMap(0). The click callback
 * and the next/previous commands then read those arrays to update the bound properties.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mapa.Mensagens;
using Solribex.Mapa.Mensagens.LayersImutaveis;
using Solribex.Mapa.Mensagens.LayersImutaveis.Dados;
using Solribex.Mapa.Mensagens.LayersMutaveis;
using Solribex.Mapa.Mensagens.LayersMutaveis.Dados;
using Solribex.Mapa.Mensagens.Mapas;
using Solribex.Mapa.Mensagens.Mapas.Dados;
using Solribex.Mapa.Mensagens.Veiculos;
using Solribex.Mapa.Mensagens.Veiculos.Dados;
using Solribex.Mathematics.Infraestrutura.KDTree.Constrained.DoublePrecision;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Resources;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Threading;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao
{
public class ModeloApresentacaoDoseTeoricaMapa: PresentationModelBase<ModeloApresentacaoConfiguracaoProduto[], Void>
    {
		/// <summary>
		/// Number of legend classes: it sizes AreasRanges, Porcentagens, the default legend items,
		/// and the number of ranges each legend is built with.
		/// </summary>
		private const int NumDivisoes = 5;

		/// <summary>
		/// Each command wraps one private handler in a SynchronizedCommand. The three collections
		/// are created once here and then only cleared and refilled, so bindings to them stay
		/// attached.
		/// </summary>
		public ModeloApresentacaoDoseTeoricaMapa(Bus bus, NavigationController navigationController, SynchronizationContext synchronizationContext, MessageDialog messageDialog)
		{
			this.bus = bus;
			this.navigationController = navigationController;
			this.synchronizationContext = synchronizationContext;
			this.messageDialog = messageDialog;

			ComandoVoltar = new SynchronizedCommand(TaskBtnVoltar);
			ComandoEnquadrarView = new SynchronizedCommand(TaskEnquadrarView);
			ComandoZoomIn = new SynchronizedCommand(TaskZoomIn);
			ComandoZoomOut = new SynchronizedCommand(TaskZoomOut);
			ComandoAnterior = new SynchronizedCommand(PreviousMap);
			ComandoProximo = new SynchronizedCommand(NextMap);

			AreasRanges = new ObservableCollection<float>();
			Porcentagens = new ObservableCollection<float>();
			Items = new ObservableCollection<ItemLegenda>();
		}

		/// <summary>
		/// Area in hectares that falls into each legend class. It is rebuilt for every map
		/// ImportarMapa processes, so after import it holds the values of the last processed slot;
		/// the per-slot copies live in items.
		/// </summary>
		public ObservableCollection<float> AreasRanges { get; }

		/// <summary>
		/// Share of the total area in each class, in percent, derived from AreasRanges.
		/// </summary>
		public ObservableCollection<float> Porcentagens { get; }

		/// <summary>
		/// Legend rows bound to the view for the selected map. SelectMap copies them from items, or
		/// fills them with gray placeholders.
		/// </summary>
		public ObservableCollection<ItemLegenda> Items {
            get;
        }

		#region Public Properties

		public ICommand ComandoVoltar
		{
			get => comandoVoltar;

			set
			{
				if (Equals(comandoVoltar, value))
				{
					return;
				}

				comandoVoltar = value;

				OnPropertyChanged(nameof(ComandoVoltar));
			}
		}

		public ICommand ComandoEnquadrarView
		{
			get => comandoEnquadrarView;

			set
			{
				if (Equals(comandoEnquadrarView, value))
				{
					return;
				}

				comandoEnquadrarView = value;

				OnPropertyChanged(nameof(ComandoEnquadrarView));
			}
		}

		public ICommand ComandoZoomOut
		{
			get => comandoZoomOut;

			set
			{
				if (Equals(comandoZoomOut, value))
				{
					return;
				}

				comandoZoomOut = value;

				OnPropertyChanged(nameof(ComandoZoomOut));
			}
		}

		public ICommand ComandoZoomIn
		{
			get => comandoZoomIn;

			set
			{
				if (Equals(comandoZoomIn, value))
				{
					return;
				}

				comandoZoomIn = value;

				OnPropertyChanged(nameof(ComandoZoomIn));
			}
		}

		public ICommand ComandoAnterior
		{
			get => comandoAnterior;

			set
			{
				if (Equals(comandoAnterior, value))
				{
					return;
				}

				comandoAnterior = value;

				OnPropertyChanged(nameof(ComandoAnterior));
			}
		}

		public ICommand ComandoProximo
		{
			get => comandoProximo;

			set
			{
				if (Equals(comandoProximo, value))
				{
					return;
				}

				comandoProximo = value;

				OnPropertyChanged(nameof(ComandoProximo));
			}
		}

		/// <summary>
		/// Setting a non-null map surface starts the whole load on a background task, in a fixed
		/// order. CadastrarMapa must succeed first because it sets identidadeMapa, which the grid,
		/// camera and import steps all need. If registration fails, nothing else runs.
		/// </summary>
		public IMapa3DLight Mapa3DInterface
		{
			get => mapa3DInterface;

			set
			{
				if (Equals(mapa3DInterface, value))
				{
					return;
				}

				mapa3DInterface = value;

				OnPropertyChanged(nameof(Mapa3DInterface));

				if (mapa3DInterface is not null)
				{
					Task.Run(async () =>
					{
						if (await CadastrarMapa().WithSync())
						{
							if (identidadeMapa is not null)
							{
								await bus.Send(new AlterarVisibilidadeGrid(identidadeMapa, false, true)).NoSync();
							}

							await ConfigurarCamara().WithSync();
							await ImportarMapa().WithSync();
						}
					});
				}
			}
		}

		/// <summary>
		/// Minimum dose of the selected column. During import it is set for each slot in turn, and
		/// SelectMap recomputes it from doses.
		/// </summary>
		public float MinimaProduto
		{
			get => minimaProduto;
			set
			{
				if (minimaProduto == value)
				{
					return;
				}

				minimaProduto = value;
				OnPropertyChanged(nameof(MinimaProduto));
			}
		}

		public float MaximaProduto
		{
			get => maximaProduto;
			set
			{
				if (maximaProduto == value)
				{
					return;
				}

				maximaProduto = value;
				OnPropertyChanged(nameof(MaximaProduto));
			}
		}

		/// <summary>
		/// Average dose of the selected column, computed the same way as MinimaProduto.
		/// </summary>
		public float MediaProduto
		{
			get => mediaProduto;
			set
			{
				if (mediaProduto == value)
				{
					return;
				}

				mediaProduto = value;
				OnPropertyChanged(nameof(MediaProduto));
			}
		}

		public string Produto
		{
			get => produto;
			set
			{
				if (string.Equals(produto, value, StringComparison.Ordinal))
				{
					return;
				}

				produto = value;
				OnPropertyChanged(nameof(Produto));
			}
		}

		/// <summary>
		/// Fill color of the dose box. It is gray (255, 209, 211, 212) when no polygon is under the
		/// pin, otherwise the legend color for that dose.
		/// </summary>
		public Color CorDoseTeorica
		{
			get => corDoseTeorica;
			set
			{
				if (corDoseTeorica == value)
				{
					return;
				}

				corDoseTeorica = value;
				OnPropertyChanged(nameof(CorDoseTeorica));
			}
		}

		/// <summary>
		/// Text shown for the tapped point, in the form "product: value kg/ha", with "---" when no
		/// dose applies.
		/// </summary>
		public string DoseTeorica
		{
			get => doseTeorica;
			set
			{
				if (string.Equals(doseTeorica, value, StringComparison.Ordinal))
				{
					return;
				}

				doseTeorica = value;
				OnPropertyChanged(nameof(DoseTeorica));
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Expects exactly three entries, with null in unused slots. The product name comes from
		/// slot selected, which is 0 on first run, and the dose box starts as the gray "---"
		/// placeholder. The entries are copied into the internal array, which the later import
		/// reads.
		/// </summary>
		protected override Task OnRunStarting(ModeloApresentacaoConfiguracaoProduto[] input)
		{
			Debug.Assert(input.Length == 3, "Array de tamanho invalido enviado. Sempre envie 3 mapas com null nos mapas não utilizados");

			Produto = input[selected].NomeDoProduto;
			DoseTeorica = Produto + ": --- kg/ha";
			CorDoseTeorica = new Color(255, 209, 211, 212);

			for (int i = 0; i < modeloApresentacaoConfiguracaoProduto.Length; ++i)
			{
				modeloApresentacaoConfiguracaoProduto[i] = input[i];
			}

			return Task.CompletedTask;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Stores the returned map identity for every later bus call. On failure it switches to the
		/// UI context before showing the error dialog, then returns false so the setter skips the
		/// remaining setup. On success it routes map taps to On3DMapClick.
		/// </summary>
		private async Task<bool> CadastrarMapa()
		{
			identidadeMapa = await bus.Send(new CadastrarMapa(Mapa3DInterface)).NoSync();

			if (identidadeMapa is null)
			{
				await ContextSwitcher.SwitchTo(synchronizationContext);
				await messageDialog.ShowAsync(StringsFertil.NaoFoiPossivelCadastrarOMapa, StringsFertil.Erro, EventLevel.Error, MessageDialogResult.Cancel).NoSync();
				return false;
			}

			await bus.Send(new DefinirClickCallback(identidadeMapa, On3DMapClick)).NoSync();

			return true;
		}

		/// <summary>
		/// Turns perspective off and selects a vehicle entry on the registered map. It does nothing
		/// if registration has not produced an identity.
		/// </summary>
		private async Task ConfigurarCamara()
		{
			if (identidadeMapa is null)
			{
				return;
			}

			await bus.Send(new LigarPerspectiva(identidadeMapa, false)).NoSync();
			await bus.Send(new SelecionarVeiculo(new IdentidadeMapaVeiculo(identidadeMapa, byte.MaxValue))).NoSync();
		}

		/// <summary>
		/// Applies a legend to one immutable layer and redraws so the new colors appear. A null
		/// layer makes it a no-op.
		/// </summary>
		private async Task AlterarLegenda(IdentidadeMapaLayerImutavel? identidadeMapaLayerImutavel, LegendWithPaint? legenda)
		{
			if (identidadeMapaLayerImutavel is null)
				return;

			await bus.Send(new AlterarLegendaImutavel(identidadeMapaLayerImutavel, legenda)).NoSync();
			await bus.Send(new RedesenharMapa(identidadeMapa)).NoSync();
		}

		/// <summary>
		/// Leaves the screen. If a map was registered it is unregistered first. Any result other
		/// than NenhumAviso shows the warning text and keeps the user on this screen instead of
		/// navigating back.
		/// </summary>
		private async Task TaskBtnVoltar()
		{
			if (identidadeMapa is null)
			{
				await navigationController.PopAsync(this).WithSync();
				return;
			}

			var avisos = await bus.Send(new DescadastrarMapa(identidadeMapa)).WithSync();

			if (avisos != AvisosMapa.NenhumAviso)
			{

				await messageDialog.ShowAsync(StringsFertil.NaoFoiPossivelCadastrarOMapa + avisos.ToString(), StringsFertil.Erro, EventLevel.Error, MessageDialogResult.Cancel).WithSync();
				return;
			}

			await navigationController.PopAsync(this).WithSync();
		}

		/// <summary>
		/// Switches to the UI context first because the loop below writes bindable properties and
		/// observable collections.
		/// </summary>
		private async Task ImportarMapa()
		{
			await ContextSwitcher.SwitchTo(synchronizationContext);

			if (identidadeMapa is null)
			{
				return;
			}

			// The UTM zone is taken from the first point of the first polygon in the first slot
			// that has shape data. All slots are projected with this one zone, so their metre
			// coordinates share a single frame.
			ModeloApresentacaoConfiguracaoProduto? informacoesShape = modeloApresentacaoConfiguracaoProduto.FirstOrDefault(x => x?.InformacaoShapePoligono != null);
			if (informacoesShape is null)
				return;
			if (informacoesShape.InformacaoShapePoligono is null)
				return;
			if (informacoesShape.InformacaoShapePoligono.Poligonos.Count == 0)
				return;
			if (informacoesShape.Limites is null) return;

			UtmZoneRelative utmZoneRelative = new(informacoesShape.InformacaoShapePoligono.Poligonos[0].Poligono[0]);
			// Zoom limit: the largest width or height among all slot bounds, divided by 3 and then
			// halved. For example, a largest side of 1200 gives 400, and 200 is sent.
			double Max = modeloApresentacaoConfiguracaoProduto.Max(x => x?.Limites?.Width ?? 0);
			double Max2 = modeloApresentacaoConfiguracaoProduto.Max(x => x?.Limites?.Height ?? 0);
			double maximumZoomLimit = ((Math.Max(Max, Max2)) / 3);
			await bus.Send(new ConfigurarMapa(identidadeMapa, (float)maximumZoomLimit * 0.5f)).WithSync();
			for (int i = 0; i < modeloApresentacaoConfiguracaoProduto.Length; ++i)
			{
				ModeloApresentacaoConfiguracaoProduto configuracoes = modeloApresentacaoConfiguracaoProduto[i];

				// Slots with no configuration or no polygons are skipped, so their layer, tree,
				// dose, legend and item entries stay null. Later code checks those nulls per slot.
				if (configuracoes is null ||
					configuracoes.InformacaoShapePoligono is null ||
					configuracoes.InformacaoShapePoligono.Poligonos is null ||
					configuracoes.InformacaoShapePoligono.Poligonos.Count == 0)
					continue;

				// Each layer is registered hidden. Only SelectMap makes a single slot's layer
				// visible.
				identidadeMapaLayerImutavel[i] = await bus.Send(new CadastrarLayerImutavel(identidadeMapa, LayerType.DefaultLayer)).WithSync();

				await bus.Send(new AlterarVisibilidadeLayerImutavel(identidadeMapaLayerImutavel[i]!, false)).WithSync();

				Debug.Assert(identidadeMapaLayerImutavel[i] != null, "Erro a criar layer");

				if (identidadeMapaLayerImutavel[i] is null)
					continue;

				ColunaSelecionada currentColumna = configuracoes.ColumnaSelecionadaProduto;
				// Computes min, max and average of the chosen column across this slot's polygons.
				// Min, Max and Average are only reached with a non-empty list, because empty lists
				// were skipped above.
				switch (currentColumna)
				{
				case ColunaSelecionada.ColunaNaoSelecionada:
					{
						MinimaProduto = 0;
						MaximaProduto = 0;
						MediaProduto = 0;
					}
					break;
				case ColunaSelecionada.Coluna1Selecionada:
					{
						MinimaProduto = configuracoes.InformacaoShapePoligono.Poligonos.Min(x => x.Coluna1);
						MaximaProduto = configuracoes.InformacaoShapePoligono.Poligonos.Max(x => x.Coluna1);
						MediaProduto = configuracoes.InformacaoShapePoligono.Poligonos.Average(x => x.Coluna1);
					}
					break;
				case ColunaSelecionada.Coluna2Selecionada:
					{
						MinimaProduto = configuracoes.InformacaoShapePoligono.Poligonos.Min(x => x.Coluna2);
						MaximaProduto = configuracoes.InformacaoShapePoligono.Poligonos.Max(x => x.Coluna2);
						MediaProduto = configuracoes.InformacaoShapePoligono.Poligonos.Average(x => x.Coluna2);
					}
					break;
				case ColunaSelecionada.Coluna3Selecionada:
					{
						MinimaProduto = configuracoes.InformacaoShapePoligono.Poligonos.Min(x => x.Coluna3);
						MaximaProduto = configuracoes.InformacaoShapePoligono.Poligonos.Max(x => x.Coluna3);
						MediaProduto = configuracoes.InformacaoShapePoligono.Poligonos.Average(x => x.Coluna3);
					}
					break;
				case ColunaSelecionada.Coluna4Selecionada:
					{
						MinimaProduto = configuracoes.InformacaoShapePoligono.Poligonos.Min(x => x.Coluna4);
						MaximaProduto = configuracoes.InformacaoShapePoligono.Poligonos.Max(x => x.Coluna4);
						MediaProduto = configuracoes.InformacaoShapePoligono.Poligonos.Average(x => x.Coluna4);
					}
					break;
				case ColunaSelecionada.Coluna5Selecionada:
					{
						MinimaProduto = configuracoes.InformacaoShapePoligono.Poligonos.Min(x => x.Coluna5);
						MaximaProduto = configuracoes.InformacaoShapePoligono.Poligonos.Max(x => x.Coluna5);
						MediaProduto = configuracoes.InformacaoShapePoligono.Poligonos.Average(x => x.Coluna5);
					}
					break;
				}

				// Resets the per-class areas for this slot before the polygons are accumulated
				// into them.
				AreasRanges.Clear();
				for (int n = 0; n < NumDivisoes; n++)
				{
					AreasRanges.Add(0f);
				}

				// Create the legend
				legendas[i] = new(new(255, 0, 255, 0), new(255, 255, 0, 0), MinimaProduto, MaximaProduto > MinimaProduto ? MaximaProduto : MinimaProduto + 1, 0, NumDivisoes, true);
				ColorRange[] ranges = legendas[i].GetRanges().ToArray();

				// Create dose list
				doses[i] = new List<float>();

				#region Tree and polygons

				// Create tree
				treeNode2D[i] = new TreeNode2D<PolygonKdTreeElement>(24);

				// Create polygon list
				polygons[i] = new List<Polygon2D>();
				#endregion
				#region Define map size

				// The bounding box is seeded from the first polygon's points and then widened by
				// every polygon in the loop below.
				double maxY = 0f;
				double minY = 0f;
				double maxX = 0f;
				double minX = 0f;

				if (configuracoes.InformacaoShapePoligono.Poligonos.Count > 0)
				{
					Polygon2D polyLine = configuracoes.InformacaoShapePoligono.Poligonos[0].Poligono.ToUtm(utmZoneRelative).ToMetrePolygon();
					var pts = polyLine.PolyLine2D.Points;
					double minYPoly = pts.Min(p => p.Y);
					double maxYPoly = pts.Max(p => p.Y);
					double minXPoly = pts.Min(p => p.X);
					double maxXPoly = pts.Max(p => p.X);

					maxY = maxYPoly;
					minY = minYPoly;
					minX = minXPoly;
					maxX = maxXPoly;
				}
				#endregion

				// For each polygon, it projects the polygon to metres, indexes it, records its
				// dose, registers it on the layer and adds its area to its legend class.
				foreach (ShapePoligono? shapePoligono in configuracoes.InformacaoShapePoligono.Poligonos)
				{
					Polygon2D polygon2D = shapePoligono.Poligono.ToUtm(utmZoneRelative).ToMetrePolygon();

					// The KD-tree element's ID is the polygon's index in polygons[i], because it
					// is taken from Count just before the Add. Click handling relies on this to
					// look up both the polygon and its dose by the same ID.
					treeNode2D[i].AddPoint(new PolygonKdTreeElement(polygon2D, (uint)polygons[i].Count));
					polygons[i].Add(polygon2D);

					var pts2 = polygon2D.PolyLine2D.Points;
					double minYPoly = pts2.Min(p => p.Y);
					double maxYPoly = pts2.Max(p => p.Y);
					double minXPoly = pts2.Min(p => p.X);
					double maxXPoly = pts2.Max(p => p.X);

					maxY = maxYPoly > maxY ? maxYPoly : maxY;
					minY = minYPoly < minY ? minYPoly : minY;
					minX = minXPoly < minX ? minXPoly : minX;
					maxX = maxXPoly > maxX ? maxXPoly : maxX;

					// A column that is not selected gives a dose of 0, the same as the min, max
					// and average case above.
					float colValue = configuracoes.ColumnaSelecionadaProduto switch
					{
						ColunaSelecionada.Coluna1Selecionada => shapePoligono.Coluna1,
						ColunaSelecionada.Coluna2Selecionada => shapePoligono.Coluna2,
						ColunaSelecionada.Coluna3Selecionada => shapePoligono.Coluna3,
						ColunaSelecionada.Coluna4Selecionada => shapePoligono.Coluna4,
						ColunaSelecionada.Coluna5Selecionada => shapePoligono.Coluna5,
						_ => 0
					};

					// Doses are kept in the same order as polygons[i], so each shares its index
					// with the polygon's tree ID.
					doses[i].Add(colValue);

					await bus.Send(new CadastrarPoligonoImutavel(identidadeMapaLayerImutavel[i]!, polygon2D, colValue)).WithSync();

					// Classes are half-open, from StartRange up to but not including EndRange. The
					// first class that matches gets the area. A value that falls in no class adds
					// no area.
					for (int j = 0; j < ranges.Length; ++j)
					{
						if (!(colValue >= ranges[j].StartRange && colValue < ranges[j].EndRange))
							continue;

						// Polygon area is in square metres and is converted to hectares. For
						// example, 25,000 m² becomes 2.5 ha.
						float areaHa = (float)polygon2D.Area() / 10000;
						AreasRanges[j] += areaHa;
						break;
					}
				}

				rectangle[i] = new(new(minX, minY), new(maxX, maxY));

				// Percent of this slot's classified area in each class. For example, 2 ha out of 8
				// ha gives 25. A zero total gives 0 for every class, so there is no division by
				// zero.
				float totalTaxaVariavel = AreasRanges.Sum();
				Porcentagens.Clear();
				for (int n = 0; n < NumDivisoes; n++)
				{
					if (totalTaxaVariavel > 0)
						Porcentagens.Add(AreasRanges[n] / totalTaxaVariavel * 100);
					else
						Porcentagens.Add(0);
				}

				// Snapshots this slot's legend rows, because AreasRanges and Porcentagens are
				// overwritten by the next slot.
				items[i] = new List<ItemLegenda>();
				for (int n = 0; n < ranges.Length; n++)
				{
					ItemLegenda item = new()
					{
						Color = ranges[n].Color,
						Value = AreasRanges[n],
						Percentage = Porcentagens[n],
						RangeStart = ranges[n].StartRange,
						RangeEnd = ranges[n].EndRange,
						IsFirstItem = (n == 0),
						IsLastItem = (n == ranges.Length - 1)
					};
					items[i].Add(item);
				}

				await AlterarLegenda(identidadeMapaLayerImutavel[i], legendas[i]).WithSync();
			}

			// A single pin layer and pin image are shared by all slots. SelectMap moves the pin to
			// each slot's stored position. The pin starts at float.MaxValue coordinates, the same
			// value pinsPositions starts with.
			layerPins = await bus.Send(new CadastrarLayerMutavel(identidadeMapa, LayerType.PinLayer)).NoSync();
			if (layerPins is null)
				return;

			pin = await bus.Send(new CadastrarImagemMutavel(layerPins, ImageType.PinMapMarker, new Point2D(float.MaxValue, float.MaxValue), 0.6f)).NoSync();

			await ConfiguraDistanciaDeVizualizacao().ConfigureAwait(false);

			// Shows slot 0 and frames the camera on it once every slot has been built.
			SelectMap(0);
			await TaskEnquadrarView().ConfigureAwait(false);
		}

		/// <summary>
		/// For each built layer it sets a view distance equal to the larger side of its bounds
		/// after a 20% margin. For example, 1000 × 600 becomes 1200 × 720, so 1200 is sent.
		/// Rectangles with any edge exactly at 0 are treated as unset and skipped.
		/// </summary>
		private async Task ConfiguraDistanciaDeVizualizacao()
		{
			for (int i = 0; i < identidadeMapaLayerImutavel.Length; ++i)
			{
				if (identidadeMapaLayerImutavel[i] is null)
				{
					continue;
				}

				if (rectangle[i].Left == 0 || rectangle[i].Right == 0 || rectangle[i].Bottom == 0 || rectangle[i].Top == 0)
				{
					continue;
				}

				double marginPercent = 0.2;
				double heightWithMargin = (rectangle[i].Top - rectangle[i].Bottom) * marginPercent;
				double widthWithMargin = (rectangle[i].Right - rectangle[i].Left) * marginPercent;

				double minX = rectangle[i].Left + (-widthWithMargin / 2);
				double maxX = rectangle[i].Right + (widthWithMargin / 2);
				double minY = rectangle[i].Bottom + (-heightWithMargin / 2);
				double maxY = rectangle[i].Top + (heightWithMargin / 2);

				if (identidadeMapaLayerImutavel is not null)
				{
					await bus.Send(new AlterarDistanciaDeVizualizacaoLayerImutavel(identidadeMapaLayerImutavel[i]!, MathF.Max((float)(maxY - minY), (float)(maxX - minX)))).WithSync();
				}
			}
		}

		/// <summary>
		/// Frames the aerial view on the selected slot's bounds, widened by 20% split evenly across
		/// both sides. It returns early when there is no layer, the bounds have zero width or
		/// height, or no map is registered.
		/// </summary>
		private async Task TaskEnquadrarView()
		{
			await ContextSwitcher.SwitchTo(synchronizationContext);

			if (identidadeMapaLayerImutavel is null)
				return;

			if (identidadeMapaLayerImutavel[selected] is null)
				return;

			if (rectangle[selected].Right - rectangle[selected].Left == 0 || rectangle[selected].Top - rectangle[selected].Bottom == 0)
				return;

			if (identidadeMapa is null)
				return;

			double marginPercent = 0.2;
			double heightWithMargin = (rectangle[selected].Top - rectangle[selected].Bottom) * marginPercent;
			double widthWithMargin = (rectangle[selected].Right - rectangle[selected].Left) * marginPercent;

			double minX = rectangle[selected].Left + (-widthWithMargin / 2);
			double maxX = rectangle[selected].Right + (widthWithMargin / 2);
			double minY = rectangle[selected].Bottom + (-heightWithMargin / 2);
			double maxY = rectangle[selected].Top + (heightWithMargin / 2);

			await bus.Send(new LigarVistaAerea(identidadeMapa, (float)minX, (float)minY, (float)maxX, (float)maxY)).WithSync();
		}

		/// <summary>
		/// Zoom steps are handled by the map; a redraw follows so the change shows at once.
		/// </summary>
		private async Task TaskZoomIn()
		{
			if (identidadeMapa is null)
				return;

			await bus.Send(new AlterarZoom(identidadeMapa, true)).NoSync();
			await bus.Send(new RedesenharMapa(identidadeMapa)).NoSync();
		}

		private async Task TaskZoomOut()
		{
			if (identidadeMapa is null)
				return;

			await bus.Send(new AlterarZoom(identidadeMapa, false)).NoSync();
			await bus.Send(new RedesenharMapa(identidadeMapa)).NoSync();
		}

		/// <summary>
		/// Finds the nearest indexed polygon to the tap and confirms with IsAt that the tap is
		/// really inside it. Only then does it show that polygon's dose and legend color and move
		/// the pin there. The position is stored per slot, so switching back restores it.
		/// </summary>
		private async void On3DMapClick(System.Numerics.Vector2 onMapPosition)
		{
			if (treeNode2D[selected] is null)
				return;

			Point2D posicao = new(onMapPosition.X, onMapPosition.Y);

			var nearestPoint2D = treeNode2D[selected]!.NearestNeighbours(in posicao, 1);
			PolygonKdTreeElement? polygonKdTreeElement = nearestPoint2D.First().Value;
			// The element ID indexes both polygons and doses for this slot.
			Polygon2D? polygon = polygons[selected][(int)polygonKdTreeElement.ID];
			if (polygon.IsAt(posicao))
			{
				if (doses[selected] is null)
					return;
				DoseTeorica = Produto + ": " + doses[selected][(int)polygonKdTreeElement.ID] + " kg/ha";
				if (legendas[selected] is not null)
					CorDoseTeorica = legendas[selected]!.GetColor(doses[selected][(int)polygonKdTreeElement.ID]);
				pinsPositions[selected] = posicao;
				await bus.Send(new AlterarImagemMutavel(pin!, ImageType.PinMapMarker, pinsPositions[selected], 0.6f)).NoSync();
				await bus.Send(new RedesenharMapa(identidadeMapa)).NoSync();
			}
			else
			{
				Debug.WriteLine("Outside shape: " + onMapPosition.ToString());
			}
		}

		/// <summary>
		/// Wraps around the three slots. For example, from slot 2, next goes to 0.
		/// </summary>
		private void NextMap()
		{
			SelectMap((selected + 1) % modeloApresentacaoConfiguracaoProduto.Length);
		}

		/// <summary>
		/// Adds the length before the modulo so the index never goes negative. For example, from
		/// slot 0 it gives (0 - 1 + 3) % 3 = 2.
		/// </summary>
		private void PreviousMap()
		{
			SelectMap((selected - 1 + modeloApresentacaoConfiguracaoProduto.Length) % modeloApresentacaoConfiguracaoProduto.Length);
		}

		/// <summary>
		/// Runs on the UI context. It refreshes the product statistics from the stored doses, hides
		/// the old layer and shows the new one, then rebuilds the legend rows. It also restores the
		/// pin and re-evaluates the dose under it. selected is updated only at the end, so the
		/// layer hidden here is still the previous slot's.
		/// </summary>
		private async void SelectMap(int mapIndex)
		{

			Debug.Assert(mapIndex is >= 0 and <= 3, "Indice do mapa de taxa variada fora do range valido");

			await ContextSwitcher.SwitchTo(synchronizationContext);

			// Empty slots give an empty name and zero statistics through the null checks.
			Produto = modeloApresentacaoConfiguracaoProduto[mapIndex]?.NomeDoProduto ?? string.Empty;
			MinimaProduto = doses[mapIndex]?.Min() ?? 0;
			MaximaProduto = doses[mapIndex]?.Max() ?? 0;
			MediaProduto = doses[mapIndex]?.Average() ?? 0;

			if (identidadeMapaLayerImutavel[selected] is not null)
			{
				await bus.Send(new AlterarVisibilidadeLayerImutavel(identidadeMapaLayerImutavel[selected]!, false)).NoSync();
			}

			if (identidadeMapaLayerImutavel[mapIndex] is not null)
			{
				await bus.Send(new AlterarVisibilidadeLayerImutavel(identidadeMapaLayerImutavel[mapIndex]!, true)).NoSync();
			}

			await bus.Send(new RedesenharMapa(identidadeMapa)).NoSync();

			#region Caixa de texto com itens da legenda

			// Limpar a lista de itens
			Items.Clear();

			// Verificar se há itens na lista e adicionar na coleção
			if (items[mapIndex] != null)
			{
				for (int i = 0; i < items[mapIndex].Count; i++)
				{
					Items.Add(items[mapIndex][i]);
				}
			}
			else
			{
				// Caso não haja itens, criar itens padrão
				for (int i = 0; i < ModeloApresentacaoDoseTeoricaMapa.NumDivisoes; i++)
				{
					ItemLegenda itemPadrao = new()
					{
						RangeStart = 0,
						RangeEnd = 0,
						Percentage = 0,
						Value = 0,
						IsFirstItem = (i == 0),
						IsLastItem = (i == ModeloApresentacaoDoseTeoricaMapa.NumDivisoes - 1),
						Color = new(255, 209, 211, 212)
					};

					Items.Add(itemPadrao);
				}
			}
			#endregion

			// Moves the shared pin to this slot's saved position.
			await bus.Send(new AlterarImagemMutavel(pin!, ImageType.PinMapMarker, pinsPositions[mapIndex], 0.6f)).NoSync();

			if (treeNode2D[mapIndex] is null)
			{
				DoseTeorica = Produto + ": --- kg/ha";
				CorDoseTeorica = new Color(255, 209, 211, 212);
			}
			else
			{
				// Repeats the click lookup for the saved pin: nearest polygon, then an IsAt check.
				// A pin outside every polygon falls back to the gray "---" display.
				var nearestPoint2D = treeNode2D[mapIndex]!.NearestNeighbours(in pinsPositions[mapIndex], 1);
				PolygonKdTreeElement? polygonKdTreeElement = nearestPoint2D.First().Value;
				Polygon2D? polygon = polygons[mapIndex][(int)polygonKdTreeElement.ID];

				if (polygon.IsAt(pinsPositions[mapIndex]))
				{
					if (doses[mapIndex] is null)
						return;
					DoseTeorica = Produto + ": " + doses[mapIndex][(int)polygonKdTreeElement.ID] + " kg/ha";
					if (legendas[mapIndex] is not null)
						CorDoseTeorica = legendas[mapIndex]!.GetColor(doses[mapIndex][(int)polygonKdTreeElement.ID]);
				}
				else
				{
					DoseTeorica = Produto + ": --- kg/ha";
					CorDoseTeorica = new Color(255, 209, 211, 212);
				}
			}

			selected = mapIndex;
		}
		#endregion

		#region Private Fields
		private readonly Bus bus;

		private readonly NavigationController navigationController;

		private readonly SynchronizationContext synchronizationContext;

		private readonly MessageDialog messageDialog;

		/// <summary>
		/// Set by CadastrarMapa. Most handlers return early while it is null.
		/// </summary>
		private IdentidadeMapa? identidadeMapa;

		private IMapa3DLight? mapa3DInterface;

		/// <summary>
		/// Layer identity per slot. A null entry means the slot has no polygons, so it never
		/// becomes visible.
		/// </summary>
		private IdentidadeMapaLayerImutavel?[] identidadeMapaLayerImutavel = new IdentidadeMapaLayerImutavel[3];

		private IdentidadeMapaLayerMutavel? layerPins;
		/// <summary>
		/// The single pin image, moved between slots and tap positions.
		/// </summary>
		private IdentidadeMapaLayerMutavelGeometria? pin;

		/// <summary>
		/// Per-slot spatial index over the polygons, queried on tap and when a slot is selected.
		/// </summary>
		private TreeNode2D<PolygonKdTreeElement>?[] treeNode2D = new TreeNode2D<PolygonKdTreeElement>[3];
		private List<Polygon2D>?[] polygons = new List<Polygon2D>[3];
		/// <summary>
		/// Per-slot dose of each polygon, in the same order as polygons and the tree IDs.
		/// </summary>
		private List<float>?[] doses = new List<float>[3];
		private LegendaAscendingCustomStrategyFertil?[] legendas = new LegendaAscendingCustomStrategyFertil[3];
		private List<ItemLegenda>?[] items = new List<ItemLegenda>[3];
		/// <summary>
		/// Last pin position per slot, restored when that slot is selected again.
		/// </summary>
		private Point2D[] pinsPositions = { new(float.MaxValue, float.MaxValue), new(float.MaxValue, float.MaxValue), new(float.MaxValue, float.MaxValue) };
		/// <summary>
		/// Per-slot bounds in projected metres. Zero-sized values mean bounds have not been
		/// computed.
		/// </summary>
		private Rectangle2D[] rectangle = {
				new( new(0,0), 0, 0), // Inicializar com retângulos vazios
				new( new(0,0), 0, 0), // Inicializar com retângulos vazios
				new( new(0,0), 0, 0) // Inicializar com retângulos vazios
			};
		/// <summary>
		/// Index of the visible slot, kept in the range 0 to 2 by NextMap and PreviousMap.
		/// </summary>
		private int selected = 0;

		/// <summary>
		/// Copy of the three input configurations made in OnRunStarting. ImportarMapa and SelectMap
		/// read it.
		/// </summary>
		ModeloApresentacaoConfiguracaoProduto?[] modeloApresentacaoConfiguracaoProduto = new ModeloApresentacaoConfiguracaoProduto[3];

		#endregion

		#region Bindable Properties

		private ICommand? comandoVoltar;
		private ICommand? comandoEnquadrarView;
		private ICommand? comandoZoomOut;
		private ICommand? comandoZoomIn;
		private ICommand? comandoAnterior;
		private ICommand? comandoProximo;

		private float minimaProduto;
		private float maximaProduto;
		private float mediaProduto;

		private string produto = string.Empty;
		private Color corDoseTeorica;
		private string doseTeorica = string.Empty;

		#endregion
	}
}
