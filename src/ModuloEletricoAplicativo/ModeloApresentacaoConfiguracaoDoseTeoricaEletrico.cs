/*
 * Presentation model for a dose configuration screen of the electric-motor fertilizer controller.
 * It holds a polygon set that is either drawn live in ShapeMap or loaded from the pointed-at
 * application job. LoadSavedPlanningInfo reads that job's planning info over the Bus into
 * InformacaoShapePoligono. SavingShape serializes the current ShapeMap, rebuilds the job around it
 * and sends the job back as an update. The VisualizarMapa command opens the variable-rate dose
 * presenter with whichever polygons are available. Repository and update failures are shown
 * through the message dialog and end the flow.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;

using Solribex;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Framework.Aplicacao.Messaging;

using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TrabalhosPorAplicacao;
using Solribex.Mathematics.Model.GeoMapping;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo
{
	public class ModeloApresentacaoConfiguracaoDoseTeoricaEletrico : PresentationModelBase<Void, Void>
	{
		private readonly MessageDialog messageDialog;
		private readonly NavigationController navigationController;
		/// <summary>
		/// Presenter pushed by ExibirMapaTaxaVariada; it takes the polygon info as its input.
		/// </summary>
		private readonly PresenterBase<ModeloApresentacaoDoseTaxaVariadaEletrico, InformacaoShapePoligono, Void> apresentacaoDoseTaxaVariadaEletrico;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private InformacaoShapePoligono InformacaoShapePoligono_;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ICommand VisualizarMapa_;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ShapeMap ShapeMap_;

		public ModeloApresentacaoConfiguracaoDoseTeoricaEletrico(
			Bus bus,
			MessageDialog messageDialog,
			NavigationController navigationController,
			ModeloAplicacaoControladorFertilMotorEletrico modeloAplicacaoControladorFertilMotorEletrico,
			PresenterBase<ModeloApresentacaoDoseTaxaVariadaEletrico, InformacaoShapePoligono, Void> apresentacaoDoseTaxaVariadaEletrico
		)
		{
			Bus = bus;
			this.messageDialog = messageDialog;
			this.ModeloAplicacaoControladorFertilMotorEletrico = modeloAplicacaoControladorFertilMotorEletrico;
			this.navigationController = navigationController;
			this.apresentacaoDoseTaxaVariadaEletrico = apresentacaoDoseTaxaVariadaEletrico;

			// The command is built once here and runs ExibirMapaTaxaVariada, so the property
			// setter is only needed if the view's command is replaced.
			VisualizarMapa = new SynchronizedCommand(ExibirMapaTaxaVariada);
		}
       
        /// <summary>
        /// Polygons loaded from the saved planning. The setter raises PropertyChanged only when
        /// Equals reports a different value, so reassigning the same instance notifies nobody. Once
        /// this is non-null, LoadSavedPlanningInfo stops reloading.
        /// </summary>
        public InformacaoShapePoligono InformacaoShapePoligono
        {
            get => InformacaoShapePoligono_;
            set
            {
                if(Equals(InformacaoShapePoligono_, value)) return;
                InformacaoShapePoligono_ = value;
                OnPropertyChanged(nameof(InformacaoShapePoligono));
            }
        }

		public Bus Bus { get; }

		public ICommand VisualizarMapa
		{
			get => VisualizarMapa_;
			set
			{
				if(Equals(VisualizarMapa_, value)) return;
				VisualizarMapa_ = value;
				OnPropertyChanged(nameof(VisualizarMapa));
			}
		}

		/// <summary>
		/// Map being drawn. When non-null, ExibirMapaTaxaVariada uses it in preference to
		/// InformacaoShapePoligono, and SavingShape uses it as its only source.
		/// </summary>
		public ShapeMap ShapeMap
		{
			get => ShapeMap_;
			set
			{
				if(Equals(ShapeMap_, value)) return;
				ShapeMap_ = value;
				OnPropertyChanged(nameof(ShapeMap));
			}
		}

		public ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico { get; }




		/// <summary>
		/// Returns silently when there is no Controlador or no ShapeMap. If serialization fails,
		/// nothing is saved and no message is shown.
		/// </summary>
		public async Task SavingShape()
		{
			if(ModeloAplicacaoControladorFertilMotorEletrico.Controlador == null)
				return;
			
			if(ShapeMap == null)
				return;

			var listOfPolygons = ShapeMap.ToInformacaoShapePoligono();

			var consulta = new ObterInformacaoSerializada<InformacaoShapePoligono>(ModeloAplicacaoControladorFertilMotorEletrico.Controlador.Identidade.IdentidadeDispositivo, listOfPolygons);
			// Serializes the polygons for this controller's device; the serialized result becomes
			// part of the rebuilt job below.
			var resultado = await Bus.Send(consulta).WithSync();
			if(resultado.TryGetValue(out var informacaoSerializada, out var _))
			{
				// Uses ObterOuInicializar, unlike the load path's Obter, for the job identity the
				// controller session points at.
				var consultaTrabalhoPorAplicacao = await RepositorioTrabalhoPorAplicacao.ObterOuInicializar<MetasSensorFertil, MetasAlarmeFertil, MetasIndicadorFertil>(
                    Bus,
                    ModeloAplicacaoControladorFertilMotorEletrico.Controlador.Identidade.IdentidadeDispositivo,
                    ModeloAplicacaoControladorFertilMotorEletrico.Controlador.ConfiguracaoControlador.SessaoDeTrabalho.IdentidadeTrabalhoPorAplicacaoApontado).WithSync();
				
				if (!consultaTrabalhoPorAplicacao.TryGetValue(out var trabalhoPorAplicacao, out var avisosTrabalhoPorAplicacao))
				{
					await messageDialog.ShowAsync(avisosTrabalhoPorAplicacao.ToString(), "ERRO", EventLevel.Error).WithSync();
					return;
				}
				
				// Rebuilds the job with cloned identity and execution info, the client id from the
				// device session, and the serialized polygons. Dates, goals and summaries are
				// passed through from the fetched job.
				trabalhoPorAplicacao = new TrabalhoPorAplicacao<MetasSensorFertil, MetasAlarmeFertil, MetasIndicadorFertil>(
                    trabalhoPorAplicacao.Identidade.Clone(),
					ModeloAplicacaoControladorFertilMotorEletrico.SessaoDoDispositivo.Configuracao.IdentidadeCliente,
					informacaoSerializada,
                    trabalhoPorAplicacao.InformacaoExecucao.Clone(),
					trabalhoPorAplicacao.DataInicio,
					trabalhoPorAplicacao.DataFim,
					trabalhoPorAplicacao.MetaSensor,
					trabalhoPorAplicacao.MetaAlarme,
					trabalhoPorAplicacao.MetaIndicador,
					trabalhoPorAplicacao.ResumoSensor,
					trabalhoPorAplicacao.ResumoAlarme,
					trabalhoPorAplicacao.ResumoIndicador
				);

                // The update is addressed by the device id inside the job's identity. Any result
                // other than Nenhum is shown as an error, and success gives no feedback.
                var aviso = await Bus.Send(new AlterarTrabalhoPorAplicacao(trabalhoPorAplicacao.Identidade.IdentidadeTrabalho.IdentidadeDispositivo, trabalhoPorAplicacao.CriarTrabalhoPorAplicacao())).WithSync();
                if (aviso != AvisosTrabalhoPorAplicacao.Nenhum)
                {
                    await messageDialog.ShowAsync(aviso.ToString(), "ERRO", EventLevel.Error).WithSync();
                }
            }
		}
		
		
		
		

        /// <summary>
        /// Does nothing when polygons are already loaded, so repeated calls never overwrite an
        /// existing value. A failed fetch shows an error and leaves the property null.
        /// </summary>
        public async Task LoadSavedPlanningInfo()
        {
            if(InformacaoShapePoligono != null)
            {
                return;
            }
            else
            {
                var consultaTrabalhoPorAplicacao = await RepositorioTrabalhoPorAplicacao.Obter<MetasSensorFertil, MetasAlarmeFertil, MetasIndicadorFertil>(
                    Bus,
                    ModeloAplicacaoControladorFertilMotorEletrico.Controlador.Identidade.IdentidadeDispositivo,
                    ModeloAplicacaoControladorFertilMotorEletrico.Controlador.ConfiguracaoControlador.SessaoDeTrabalho.IdentidadeTrabalhoPorAplicacaoApontado).WithSync();
				
                if (!consultaTrabalhoPorAplicacao.TryGetValue(out var trabalhoPorAplicacao, out var avisosTrabalhoPorAplicacao))
                {
                    await messageDialog.ShowAsync(avisosTrabalhoPorAplicacao.ToString(), "ERRO", EventLevel.Error).WithSync();
                    return;
                }
                
                var consultaTrabalho = new ObterInformacaoTrabalho<InformacaoShapePoligono>(
                    ModeloAplicacaoControladorFertilMotorEletrico.Controlador.Identidade.IdentidadeDispositivo,
                     trabalhoPorAplicacao.InformacaoPlanejamento);

                var resultadoTrabalho = await Bus.Send(consultaTrabalho).NoSync();
                // If resolving the planning info fails, no message is shown and the property stays
                // null, so the next call tries again.
                if(resultadoTrabalho.TryGetValue(out var informacaoShapePoligono, out var _))
                {
                    InformacaoShapePoligono = informacaoShapePoligono;
                    if(InformacaoShapePoligono != null)
                    {
                        // Loaded polygons are flagged visible; a null result leaves the property
                        // null and skips this.
                        InformacaoShapePoligono.Visivel = true;
                    }
                }
            }
        }
        
        
		
		/// <summary>
		/// Running this model does no setup or teardown; loading and saving happen only when the
		/// two public methods are called.
		/// </summary>
		protected override Task OnRunFinishing() => Task.CompletedTask;
		protected override Task OnRunStarting(Void input) => Task.CompletedTask;

		/// <summary>
		/// Converts ShapeMap on each call, so the pushed presenter gets the current drawing. If
		/// both ShapeMap and InformacaoShapePoligono are null, the command does nothing.
		/// </summary>
		async Task ExibirMapaTaxaVariada()
		{
			if (ShapeMap != null)
			{
				InformacaoShapePoligono poligonos = ShapeMap.ToInformacaoShapePoligono();
				await navigationController.PushAsync(apresentacaoDoseTaxaVariadaEletrico, poligonos).WithSync();
			}
			else
			if(InformacaoShapePoligono != null)
				await navigationController.PushAsync(apresentacaoDoseTaxaVariadaEletrico, InformacaoShapePoligono).WithSync();
		}
	

    }
}
