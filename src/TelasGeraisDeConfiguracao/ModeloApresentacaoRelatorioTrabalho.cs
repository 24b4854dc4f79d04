/*
 * Loads report indicators for one job when the screen starts and lets the user switch between a
 * current-session view and an overall view. OnRunStarting queries the bus in a fixed order (device
 * session, then the job's work sessions, then the job itself) and stops with an alert at the first
 * error result. It sums per-session indicators into indicadoresGeral, then assigns a Clone() of
 * the accumulator matching EscolhaGeral to Indicadores and calls GerarPorcentagem. Changing
 * EscolhaGeral later repeats that same selection step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Infraestrutura;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Indicadores;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Resources;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Mathematics.Infraestrutura.Extensions;
using Solribex.Framework.Aplicacao.Messaging;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao
{
    public partial class ModeloApresentacaoRelatorioTrabalho: PresentationModelBase<IdentidadeTrabalho, Void>
    {
	    private readonly Bus bus;
		private readonly MessageDialog messageDialog;
		/// <summary>
		/// Default-constructed identity, sent as-is in the device session query.
		/// </summary>
		private IdentidadeDispositivo identidadeDispositivo;

		/// <summary>
		/// Accumulators behind the two entries of ListaGeral; the view reads Indicadores, which is
		/// assigned a Clone() of one of them when the choice matches.
		/// </summary>
		private IndicadoresFertil indicadoresGeral = new IndicadoresFertil();
		private IndicadoresFertil indicadoresAtual = new IndicadoresFertil();

		/// <summary>
		/// Index 0 selects the current-session accumulator and index 1 the overall one;
		/// EscolhaGeral is compared against these exact strings.
		/// </summary>
		public ObservableCollection<string> ListaGeral { get; } = new ObservableCollection<string>() { StringsFertil.ApresentacaoRelatorioSessaoAtual, StringsFertil.ApresentacaoRelatorioGeral };
		
		private ICommand comandoVoltar;
		
		/// <summary>
		/// Indicadores starts as a fresh IndicadoresFertil until a selection assigns one of the
		/// accumulators.
		/// </summary>
		public ModeloApresentacaoRelatorioTrabalho(Bus bus, MessageDialog messageDialog, NavigationController navigationController, SynchronizationContext synchronizationContext)
		{
			this.bus = bus;
			this.messageDialog = messageDialog;
			this.NavigationController = navigationController;
			identidadeDispositivo = new IdentidadeDispositivo();
			this.SynchronizationContext = synchronizationContext;
			this.Indicadores = new IndicadoresFertil();
			// Back command pops this page from the navigation controller.
			ComandoVoltar = new SynchronizedCommand(() => navigationController.PopAsync(this), SynchronizationBehavior.OnCurrentFrameStartTime, true);
		}

		public ICommand ComandoVoltar
		{
			get => this.comandoVoltar;

			set
			{
				// Unchanged values return early, so no PropertyChanged is raised for them.
				if (Equals(this.comandoVoltar, value)) return;

				this.comandoVoltar = value;
				this.OnPropertyChanged();
			}
		}

		public NavigationController NavigationController { get; }

		public SynchronizationContext SynchronizationContext { get; }
		
		private string trabalhadoPorcentagem = string.Empty;

		public string TrabalhadoPorcentagem
		{
			get => this.trabalhadoPorcentagem;
			private set
			{
				if (string.Equals(this.trabalhadoPorcentagem, value, StringComparison.Ordinal)) return;

				this.trabalhadoPorcentagem = value;
				this.OnPropertyChanged();
			}
		}
		
		private string escolhaGeral = string.Empty;

		public string EscolhaGeral
		{
			get => this.escolhaGeral;
			set
			{
				if (string.Equals(this.escolhaGeral, value, StringComparison.Ordinal)) return;

				this.escolhaGeral = value;
				// Selection handling runs before the change notification, so Indicadores and the
				// percentages are already updated when listeners see the new EscolhaGeral.
				this.OnEscolhaGeralChanged();
				this.OnPropertyChanged();
			}
		}
		
		private string emTransladoPorcentagem = string.Empty;

		public string EmTransladoPorcentagem
		{
			get => this.emTransladoPorcentagem;
			private set
			{
				if (string.Equals(this.emTransladoPorcentagem, value, StringComparison.Ordinal)) return;

				this.emTransladoPorcentagem = value;
				this.OnPropertyChanged();
			}
		}
		
		private string paradoPorcentagem = string.Empty;

		public string ParadoPorcentagem
		{
			get => this.paradoPorcentagem;
			private set
			{
				if (string.Equals(this.paradoPorcentagem, value, StringComparison.Ordinal)) return;

				this.paradoPorcentagem = value;
				this.OnPropertyChanged();
			}
		}

		private string nomeDoTrabalhoSelecionado = string.Empty;

		public string NomeDoTrabalhoSelecionado
		{
			get => this.nomeDoTrabalhoSelecionado;
			private set
			{
				if (string.Equals(this.nomeDoTrabalhoSelecionado, value, StringComparison.Ordinal)) return;

				this.nomeDoTrabalhoSelecionado = value;
				this.OnPropertyChanged();
			}
		}
		
		private IndicadoresFertil indicadores = new IndicadoresFertil();

		public IndicadoresFertil Indicadores
		{
			get => this.indicadores;
			private set
			{
				if (Equals(this.indicadores, value)) return;

				this.indicadores = value;
				this.OnPropertyChanged();
			}
		}
		
		protected void OnEscolhaGeralChanged()
		{
			// An empty or unmatched choice (the initial value is empty) leaves Indicadores
			// untouched, but GerarPorcentagem still runs.
			if (this.EscolhaGeral == this.ListaGeral[0])
				this.Indicadores = this.indicadoresAtual.Clone();
			else if (this.EscolhaGeral == this.ListaGeral[1])
				this.Indicadores = this.indicadoresGeral.Clone();
			this.GerarPorcentagem();
		}
		
		protected override async Task OnRunStarting(IdentidadeTrabalho idTrabalho)
		{
			// ConfigureAwait(false) on each query means the rest of the method is not bound to
			// resume on the calling context.
			var sessaoAtualResult = await this.bus.ConsultarAsync(new ObterSessaoDoDispositivo
			{
				IdDoDispositivo = this.identidadeDispositivo,
			}).ConfigureAwait(false);

			// Only this specific error result type is caught here; any other result goes on to
			// ValueOrThrow.
			if (sessaoAtualResult is ErrorResult<SessaoDoDispositivo, AvisosSessaoDoDispositivo> sessaoResult)
			{
				// The alert text is the error's description resolved through the bus; the method
				// then returns without touching any indicator.
				await this.messageDialog.ShowAlert(StringsFertil.ErroAlert, sessaoResult.GetDescription(this.bus), StringsFertil.OkLabel).ConfigureAwait(false);
				return;
			}

			var sessao = sessaoAtualResult.ValueOrThrow();

			// Both nested queries carry the same job id and the running application taken from the
			// device session.
			var paginaResult = await this.bus.ConsultarAsync(new ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao
			{
				TodasSessoesDeTrabalho = new ObterTodasSessoesDeTrabalho
                {
					AplicacaoEmExecucao = sessao.AplicacaoEmExecucao,
					IdTrabalho = idTrabalho
                },
				TrabalhoPorAplicacao = new ObterTrabalhoPorAplicacao
				{
					AplicacaoEmExecucao = sessao.AplicacaoEmExecucao,
					IdTrabalho = idTrabalho
				},
			}).ConfigureAwait(false);

			if (paginaResult is ErrorResult<PaginaResultado<SessaoDeTrabalho>, AvisosSessaoDeTrabalho> paginaErrorResult)
			{
				await this.messageDialog.ShowAlert(StringsFertil.ErroAlert, paginaErrorResult.GetDescription(this.bus), StringsFertil.OkLabel).ConfigureAwait(false);
				return;
			}

			var pagina = paginaResult.ValueOrThrow();

			var trabalhoResult = await this.bus.ConsultarAsync(new ObterTrabalho
            {
                AplicacaoEmExecucao = sessao.AplicacaoEmExecucao,
                IdTrabalho = idTrabalho
            }).ConfigureAwait(false);

			if (trabalhoResult is ErrorResult<Trabalho, AvisosTrabalho> trabalhoErrorResult)
			{
				await this.messageDialog.ShowAlert(StringsFertil.ErroAlert, trabalhoErrorResult.GetDescription(this.bus), StringsFertil.OkLabel).ConfigureAwait(false);
				return;
			}

			var trabalho = trabalhoResult.ValueOrThrow();

			var todasSessoesDeTrabalho = pagina.Resultados.ToArray();
            
            var elementos = new List<PolygonKdTreeElement>();
            
            // The uint loop index becomes each element's id, so an id equals the polygon's
            // position in PoligonosPercorridos; for example, the third polygon gets id 2.
            for (uint i = 0; i < trabalho.Andamento.PoligonosPercorridos.Count; i++)
            {
                var polygon = trabalho.Andamento.PoligonosPercorridos[(int)i];
                var elemento = new PolygonKdTreeElement(polygon, i);
                elementos.Add(elemento);
            }
            
            foreach (var sessaoDeTrabalho in todasSessoesDeTrabalho)
            {
                // The same element list built from the traversed polygons is passed to every
                // session's calculation.
                var resultadoInd = IndicadoresCalc.IndiciadoresCalcProcess(trabalho.Maquina.TipoDeMaquina, sessaoDeTrabalho, trabalho.Andamento.PoligonosPercorridos.AsReadOnly(), trabalho.Andamento.PoligonosNaoPercorridos.AsReadOnly(), elementos);
                
				// Null per-session results are skipped, so three sessions with one null result add
				// only two results to the overall total.
				if(resultadoInd != null)
					this.indicadoresGeral += resultadoInd;
			}

			// Same selection step as OnEscolhaGeralChanged, run again so the loaded totals reach
			// Indicadores without the user changing the choice.
			if (this.EscolhaGeral == this.ListaGeral[0])
				this.Indicadores = this.indicadoresAtual.Clone();
			else if (this.EscolhaGeral == this.ListaGeral[1])
				this.Indicadores = this.indicadoresGeral.Clone();
			this.GerarPorcentagem();
		}
    }
}
