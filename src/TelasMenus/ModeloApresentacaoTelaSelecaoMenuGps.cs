/*
 * Backs the GPS menu screen. A back command pops it from the navigation stack, and three other
 * commands each get a presenter from their factory and push it with no input. Before the screen
 * runs, OnRunStarting keeps the Fertil entry of the controller types it receives. The four command
 * properties share one pattern: they raise change notification only when a different command
 * object is assigned.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarEletronica;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGerais;
using Solribex.Maquina.Mensagens.MaestroControlador;
using Solribex.Presentation.View.UseCase;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarTrabalho;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasMenus
{
    /// <summary>
    /// Representa a tela de seleção do menu Gps.
    /// </summary>
    public class ModeloApresentacaoTelaSelecaoMenuGps
        : PresentationModelBase<IdentidadeTipoControlador[], Void>
    {
        // Campos

        private readonly Bus bus;
        private readonly NavigationController navigationController;

        /// <summary>
        /// Each of the three factories yields a presenter with Void input and output, so its screen
        /// is pushed without data and no result is read back.
        /// </summary>
        private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracoesGps, Void, Void>> fabricaApresentacaoConfiguracoesGps;
        /// <summary>
        /// Creates the GPS information presenter that the information command pushes.
        /// </summary>
        private readonly Factory<PresenterBase<ModeloApresentacaoInformacoesGps, Void, Void>> fabricaApresentacaoConfiguracaoInformacoesGps;
        /// <summary>
        /// Creates the lateral displacement presenter that the horizontal antenna displacement
        /// command pushes.
        /// </summary>
        private readonly Factory<PresenterBase<ModeloApresentacaoDeslocamentoLateral, Void, Void>> fabricaApresentacaoConfiguracaoDeslocamentoAntenaGps;
        /// <summary>
        /// Fertil controller type picked from the run input; null when the input has no Fertil
        /// entry.
        /// </summary>
        private IdentidadeTipoControlador identidadesTiposControladorFertil;


        /// <summary>
        /// Construtor que inicializa a tela de seleção do menu Gps com as dependências necessárias.
        /// </summary>
        /// <param name="navigationController">Controlador de navegação da aplicação.</param>
        public ModeloApresentacaoTelaSelecaoMenuGps(
                    Bus bus,
                    NavigationController navigationController,
                    Factory<PresenterBase<ModeloApresentacaoConfiguracoesGps, Void, Void>> fabricaApresentacaoConfiguracoesGps,
                    Factory<PresenterBase<ModeloApresentacaoInformacoesGps, Void, Void>> fabricaApresentacaoConfiguracaoInformacoesGps,
                    Factory<PresenterBase<ModeloApresentacaoDeslocamentoLateral, Void, Void>> fabricaApresentacaoConfiguracaoDeslocamentoAntenaGps)
        {
            this.bus = bus;
            this.navigationController = navigationController;
            this.fabricaApresentacaoConfiguracoesGps = fabricaApresentacaoConfiguracoesGps;
            this.fabricaApresentacaoConfiguracaoInformacoesGps = fabricaApresentacaoConfiguracaoInformacoesGps;
            this.fabricaApresentacaoConfiguracaoDeslocamentoAntenaGps = fabricaApresentacaoConfiguracaoDeslocamentoAntenaGps;

            //=================================================================

            BtnInformacaoAntena = new SynchronizedCommand(Voltar,
                   SynchronizationBehavior.PreventParallelExecution);


            // The back command runs Voltar; like the other commands here, it is wrapped with the
            // PreventParallelExecution behaviour.
            ComandoVoltar = new SynchronizedCommand(Voltar,
                    SynchronizationBehavior.PreventParallelExecution);

            BtnDeslocamentoHorizontalAntena = new SynchronizedCommand(FuncaoBtnConfiguracaoDeslocamentoHorizontalAntena,
                   SynchronizationBehavior.PreventParallelExecution);

            BtnConfiguracaoAntena = new SynchronizedCommand(FuncaoBtnConfiguracaoAntena,
                  SynchronizationBehavior.PreventParallelExecution);

            // This assignment runs last, and the setter replaces whatever command the property
            // held, so BtnInformacaoAntena ends up running FuncaoBtnInformacaoAntena.
            BtnInformacaoAntena = new SynchronizedCommand(FuncaoBtnInformacaoAntena,
                  SynchronizationBehavior.PreventParallelExecution);


        }



        #region Controle Botão Voltar

        //propriedade do comando voltar
        //==================================================
        private ICommand comandoVoltar;
        /// <summary>
        /// The setter compares with Equals and returns early for an equal command, so assigning the
        /// same object again raises no change notification.
        /// </summary>
        public ICommand ComandoVoltar
        {
            get => comandoVoltar;
            set
            {
                if(Equals(comandoVoltar, value))
                    return;

                comandoVoltar = value;
                OnPropertyChanged();
            }
        }
        //propriedade do comando voltar
        //==================================================

        #endregion

        //==================================================
        //propriedade do comando configuração Antena
        private ICommand btnConfiguracaoAntena;
        /// <summary>
        /// Bound in the constructor to FuncaoBtnConfiguracaoAntena, which opens the GPS settings
        /// screen.
        /// </summary>
        public ICommand BtnConfiguracaoAntena
        {
            get => btnConfiguracaoAntena;
            set
            {
                if(Equals(btnConfiguracaoAntena, value))
                    return;

                btnConfiguracaoAntena = value;
                OnPropertyChanged();
            }
        }
        //propriedade do comando configaração antena
        //==================================================

        //==================================================
        //propriedade do comando informação antena
        private ICommand btnInformacaoAntena;
        public ICommand BtnInformacaoAntena
        {
            get => btnInformacaoAntena;
            set
            {
                if (Equals(btnInformacaoAntena, value))
                    return;

                btnInformacaoAntena = value;
                OnPropertyChanged();
            }
        }
        //propriedade do comando informação antena
        //==================================================

        //==================================================
        //propriedade do comando Deslocamento horizontal antena
        private ICommand btnDeslocamentoHorizontalAntena;
        /// <summary>
        /// Bound in the constructor to FuncaoBtnConfiguracaoDeslocamentoHorizontalAntena, which
        /// pushes the lateral displacement screen.
        /// </summary>
        public ICommand BtnDeslocamentoHorizontalAntena
        {
            get => btnDeslocamentoHorizontalAntena;
            set
            {
                if (Equals(btnDeslocamentoHorizontalAntena, value))
                    return;

                btnDeslocamentoHorizontalAntena = value;
                OnPropertyChanged();
            }
        }
        //propriedade do comando Deslocamento horizontal antena
        //==================================================

        #region Busca Identidade Controlador Fertil

        //busca identidade do controlador Fertil
        protected override Task OnRunStarting(IdentidadeTipoControlador[] input)
        {
            // FirstOrDefault returns null when no entry has the Fertil application type; for
            // example, an input listing only other applications leaves the field null. The method
            // does no asynchronous work and returns an already completed task.
            identidadesTiposControladorFertil = input.FirstOrDefault(x => x.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Fertil);
            return Task.CompletedTask;

        }

        #endregion

        #region Função Voltar
        //função do comando voltar
        private async Task Voltar()
        {
            // Pops this presenter through the navigation controller and awaits the pop with
            // WithSync, as every handler here does with its navigation call.
            await navigationController.PopAsync(this).WithSync();
        }
        // ============================================================

        #endregion

        #region Função Configuração Deslocamento Horizontal Antena
        //função do comando função Deslocamento horizontal
        private async Task FuncaoBtnConfiguracaoDeslocamentoHorizontalAntena()
        {

            // Each press asks the factory for a presenter and pushes it without input, so the
            // displacement screen receives nothing this screen holds.
            await navigationController.PushAsync(fabricaApresentacaoConfiguracaoDeslocamentoAntenaGps.Create()).WithSync();
        }

        // ============================================================================

        #endregion
        #region Função Configuração Antena


        //função do comando configuração antena
        private async Task FuncaoBtnConfiguracaoAntena()
        {
            // Opens the GPS settings screen the same way, with no input and no result read back.
            await navigationController.PushAsync(fabricaApresentacaoConfiguracoesGps.Create()).WithSync();

        }

        // ============================================================================

        #endregion
        #region Função Informação Antena


        //função do comando informação
        private async Task FuncaoBtnInformacaoAntena()
        {
            // The information screen is reached through BtnInformacaoAntena, using the command
            // assigned last in the constructor.
            await navigationController.PushAsync(fabricaApresentacaoConfiguracaoInformacoesGps.Create()).WithSync();
        }

        // ============================================================================

        #endregion
    
    }
}
