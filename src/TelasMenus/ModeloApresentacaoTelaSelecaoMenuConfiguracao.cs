/*
 * Drives the configuration menu screen, whose four commands either go back or push further screens
 * through the navigation controller. Before the screen runs, OnRunStarting asks the bus for the
 * device session. When that query succeeds without warnings, it keeps the session identity and the
 * current work identity. It also stores the controller types it received and picks the one whose
 * application type is Fertil. The theoretical dose command needs both that work and that Fertil
 * controller, and first opens the work management screen when no work is known; the installation
 * and maintenance commands pass on the controller types.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGerais;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao;
using Solribex.Maquina.Mensagens.MaestroControlador;
using Solribex.Presentation.View.UseCase;
using Solribex.Dominio.Mensagens.ModuloOperacao;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarEletronica;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarTrabalho;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.TelasGeraisParaComponentes;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasMenus
{
    /// <summary>
    /// Representa a tela de seleção do menu de configuração.
    /// </summary>
    public class ModeloApresentacaoTelaSelecaoMenuConfiguracao
        : PresentationModelBase<IdentidadeTipoControlador[], Void>
    {
        // Campos

        private readonly NavigationController navigationController;
        /// <summary>
        /// Used only in OnRunStarting, to send the device session query.
        /// </summary>
        private readonly Bus bus;
        /// <summary>
        /// Creates the dose screen presenter, whose input pairs the Fertil controller with the
        /// chosen work identity.
        /// </summary>
        private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoDoseTeorica, Tuple<IdentidadeTipoControlador, IdentidadeTrabalho>, Void>> fabricaApresentacaoTelaConfiguracaoDoseTeorica;
        private readonly Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuInstalacao, IdentidadeTipoControlador[], Void>> fabricaApresentacaoTelaSelecaoInstalacaoInstalacaoFertil;
        private readonly Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuManutencao, IdentidadeTipoControlador, Void>> fabricaApresentacaoTelaSelecaoInstalacaoManutencaoFertil;
        /// <summary>
        /// Creates the work management presenter, which takes and returns an IdentidadeTrabalho;
        /// that result is what FuncaoBtnDoseTeorica stores when the session gave no work.
        /// </summary>
        private readonly Factory<PresenterBase<ModeloApresentacaoGerenciamentoTrabalho, IdentidadeTrabalho, IdentidadeTrabalho>> fabricaTelaGerenciarTrabalho;

        /// <summary>
        /// Controller types from the run input; passed whole to the installation screen and
        /// searched for the Fertil entry by the maintenance command.
        /// </summary>
        private IdentidadeTipoControlador[] identidadesTiposControlador;
        /// <summary>
        /// Fertil controller picked in OnRunStarting; it is null when the input has no Fertil
        /// entry, and then the dose screen is never pushed.
        /// </summary>
        private IdentidadeTipoControlador idControlador;
        /// <summary>
        /// Work identity shared by the session query and the work management screen; once it is
        /// set, the dose command skips the management screen.
        /// </summary>
        private IdentidadeTrabalho identidadeTrabalho;
        /// <summary>
        /// Set only after a session query that succeeded without warnings; from then on
        /// OnRunStarting returns at once.
        /// </summary>
        private IdentidadeSessaoDoDispositivo identidadeSessaoDoDispositivo;


        /// <summary>
        /// Construtor que inicializa a tela de seleção do menu de configuração com as dependências necessárias.
        /// </summary>
        /// <param name="navigationController">Controlador de navegação da aplicação.</param>
        /// <param name="bus">Barramento para envio de mensagens.</param>
        public ModeloApresentacaoTelaSelecaoMenuConfiguracao(NavigationController navigationController,
            Bus bus,
            Factory<PresenterBase<ModeloApresentacaoConfiguracaoDoseTeorica, Tuple<IdentidadeTipoControlador, IdentidadeTrabalho>, Void>> fabricaApresentacaoTelaConfiguracaoDoseTeorica,
            Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuInstalacao, IdentidadeTipoControlador[], Void>> fabricaApresentacaoTelaSelecaoInstalacaoInstalacaoFertil,
            Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuManutencao, IdentidadeTipoControlador, Void>> fabricaApresentacaoTelaSelecaoInstalacaoManutencaoFertil,
            Factory<PresenterBase<ModeloApresentacaoGerenciamentoTrabalho, IdentidadeTrabalho, IdentidadeTrabalho>> fabricaTelaGerenciarTrabalho)
        {
            this.navigationController = navigationController;
            this.bus = bus;
            this.fabricaApresentacaoTelaConfiguracaoDoseTeorica = fabricaApresentacaoTelaConfiguracaoDoseTeorica;
            this.fabricaApresentacaoTelaSelecaoInstalacaoInstalacaoFertil = fabricaApresentacaoTelaSelecaoInstalacaoInstalacaoFertil;
            this.fabricaApresentacaoTelaSelecaoInstalacaoManutencaoFertil = fabricaApresentacaoTelaSelecaoInstalacaoManutencaoFertil;
            this.fabricaTelaGerenciarTrabalho = fabricaTelaGerenciarTrabalho;

            // All four commands are built with the same PreventParallelExecution behaviour and
            // differ only in the handler they run.
            ComandoVoltar = new SynchronizedCommand(Voltar,
                    SynchronizationBehavior.PreventParallelExecution);

            BtnDoseTeorica = new SynchronizedCommand(FuncaoBtnDoseTeorica,
                   SynchronizationBehavior.PreventParallelExecution);

            BtnInstalacao = new SynchronizedCommand(FuncaoBtnInstalacao,
                   SynchronizationBehavior.PreventParallelExecution);

            BtnManutencao = new SynchronizedCommand(FuncaoBtnManutencao,
                   SynchronizationBehavior.PreventParallelExecution);



            // Holds one empty slot until OnRunStarting replaces the array with the run input.
            identidadesTiposControlador = new IdentidadeTipoControlador[1];



        }

        //propriedade do comando voltar
        //==================================================
        private ICommand comandoVoltar;
        /// <summary>
        /// Like the other command properties, the setter skips assignment and change notification
        /// when an equal command is set again, so only a real replacement reaches the view.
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

        //==================================================
        //propriedade do comando dose teorica
        private ICommand btnDoseTeorica;
        public ICommand BtnDoseTeorica
        {
            get => btnDoseTeorica;
            set
            {
                if(Equals(btnDoseTeorica, value))
                    return;

                btnDoseTeorica = value;
                OnPropertyChanged();
            }
        }
        //propriedade do comando dose teorica
        //==================================================

        //==================================================
        //propriedade do comando instalacao
        private ICommand btnInstalacao;
        public ICommand BtnInstalacao
        {
            get => btnInstalacao;
            set
            {
                if (Equals(btnInstalacao, value))
                    return;

                btnInstalacao = value;
                OnPropertyChanged();
            }
        }
        //propriedade do comando instalacao
        //==================================================

        //==================================================
        //propriedade do comando manutencao
        private ICommand btnManutencao;
        public ICommand BtnManutencao
        {
            get => btnManutencao;
            set
            {
                if (Equals(btnManutencao, value))
                    return;

                btnManutencao = value;
                OnPropertyChanged();
            }
        }
        //propriedade do comando manutencao
        //==================================================
        protected override async Task OnRunStarting(IdentidadeTipoControlador[] input)
        {
            // A stored session identity means an earlier run already succeeded, so this run
            // returns before querying the bus and before reading the input. The controller types,
            // Fertil controller and work from that earlier run are kept.
            if (identidadeSessaoDoDispositivo != null)
            {
                return;
            }
            //---------------------------------------------------------------------------------
            // Consulta o estado atual da sessão do dispositivo
            var consulta = await bus.Send(new ObterSessaoDoDispositivo()).WithSync();

            // Both fields are filled only when the query yields a session whose warning is Nenhum.
            // Any other outcome leaves them unchanged, so the next run queries again.
            if (consulta.TryGetValue(out SessaoDoDispositivo sessaoDoDispositivo, out AvisosSessaoDoDispositivo avisosSessaoDoDispositivo) &&
                avisosSessaoDoDispositivo is AvisosSessaoDoDispositivo.Nenhum)
            {


                identidadeSessaoDoDispositivo = sessaoDoDispositivo.Identidade;
                // The work comes from the session's current command; if it is null, the dose
                // command asks for one through the management screen.
                identidadeTrabalho = sessaoDoDispositivo.Comando.IdentidadeTrabalho;
            }

            identidadesTiposControlador = input;
            // FirstOrDefault gives null when no entry has the Fertil application type; for
            // example, an input holding only other application types leaves idControlador null.
            idControlador = identidadesTiposControlador.FirstOrDefault(x => x.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Fertil);

        }

        //função do comando voltar
        private async Task Voltar()
        {
            await navigationController.PopAsync(this).WithSync();
        }

        //função do comando configuração dose teorica
        private async Task FuncaoBtnDoseTeorica()
        {

            // Without a work identity the dose screen cannot be given its input, so the management
            // screen is pushed first with the current value, which is null here.
            if (identidadeTrabalho == null)
            {
                identidadeTrabalho = await navigationController.PushAsync(fabricaTelaGerenciarTrabalho.Create(), identidadeTrabalho).WithSync();
                // A null result from the management screen ends the command without opening the
                // dose screen. A non-null result stays in the field for later presses.
                if (identidadeTrabalho == null)
                {
                    return;
                }
            }

            // Without a Fertil controller nothing is pushed, so the button has no visible effect
            // even after a work has been chosen.
            if (idControlador != null)
            {
                await navigationController.PushAsync(fabricaApresentacaoTelaConfiguracaoDoseTeorica.Create(), new Tuple<IdentidadeTipoControlador, IdentidadeTrabalho>(idControlador, identidadeTrabalho)).WithSync();

            }


        }

        //função do comando configuração instalação
        private async Task FuncaoBtnInstalacao()
        {
            // Passes the whole array, not only the Fertil entry, so the installation screen
            // receives every controller type from the run input.
            await navigationController.PushAsync(fabricaApresentacaoTelaSelecaoInstalacaoInstalacaoFertil.Create(), identidadesTiposControlador).WithSync();
        }

        //função do comando configuração manutenção
        private async Task FuncaoBtnManutencao()
        {
            // The FirstOrDefault overload with a default value makes the maintenance screen
            // receive a newly constructed IdentidadeTipoControlador instead of null when no Fertil
            // entry exists.
            await navigationController.PushAsync(fabricaApresentacaoTelaSelecaoInstalacaoManutencaoFertil.Create(), identidadesTiposControlador.FirstOrDefault(x => x.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Fertil, new IdentidadeTipoControlador())).WithSync();

        }
    
    }
}
