/*
 * A menu screen model for the Fertil application that receives an array of controller type
 * identities and offers six commands: back, operation, operation without planning, installation,
 * maintenance and report. On start it picks the Fertil entry from the input, then reads that
 * controller's parameters for the current device session over the bus, initializing missing
 * records if needed, to set ComPlanejamento. Each button pushes another screen through the
 * navigation controller. Operation and report first push the work-management screen and share the
 * work identity it returns. Installation re-reads the dose after its screen returns.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosAplicando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosAplicando;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Sensores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Indicadores;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Presentation.View.UseCase;
using Solribex.Presentation.View;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposControlador;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarTrabalho;


namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasMenus
{
    /// <summary>
    /// Takes the controller type identities as input and produces no result. The menu screens it
    /// opens receive either the whole input array or its first entry.
    /// </summary>
    public class ModeloApresentacaoTelaSelecaoMenuInstalar : PresentationModelBase<IdentidadeTipoControlador[], Void>
    {
        private readonly NavigationController navigationController;
        private readonly Bus bus;
        private readonly Factory<PresenterBase<ModeloApresentacaoGerenciamentoTrabalho, IdentidadeTrabalho, IdentidadeTrabalho>> fabricaTelaGerenciarTrabalho;
        private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoDoseTeorica, Tuple<IdentidadeTipoControlador, IdentidadeTrabalho>, Void>> fabricaApresentacaoTelaSelecaoInstalacaoOperacaoFertil;
        private readonly Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuInstalacao, IdentidadeTipoControlador[], Void>> fabricaApresentacaoTelaSelecaoInstalacaoInstalacaoFertil;
        private readonly Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuManutencao, IdentidadeTipoControlador, Void>> fabricaApresentacaoTelaSelecaoInstalacaoManutencaoFertil;
        /// <summary>
        /// Starts as a one-slot array whose only entry is null, so the [0] lookups in the button
        /// handlers run before OnRunStarting. OnRunStarting replaces it with the real input.
        /// </summary>
        private IdentidadeTipoControlador[] identidadesTiposControlador;
        private IdentidadeTipoControlador idControlador;
        /// <summary>
        /// Shared by the operation and report buttons. Each call passes the current value to the
        /// work-management screen and stores whatever that screen returns, including null.
        /// </summary>
        private IdentidadeTrabalho idTrabalho;
        private readonly Factory<PresenterBase<ModeloApresentacaoRelatorio, IdentidadeTrabalho, Void>> fabricaApresentacaoRelatorioHidraulico;
        private ICommand comandoVoltar;
        private ICommand btnOperacao;
        private ICommand btnOperacaoSemPlanejamento;
        private ICommand btnInstalacao;
        private ICommand btnManutencao;
        private ICommand btnRelatorio;

        public ModeloApresentacaoTelaSelecaoMenuInstalar(NavigationController navigationController, Bus bus,
            Factory<PresenterBase<ModeloApresentacaoGerenciamentoTrabalho, 
                IdentidadeTrabalho, IdentidadeTrabalho>> fabricaTelaGerenciarTrabalho,
            Factory<PresenterBase<ModeloApresentacaoConfiguracaoDoseTeorica, 
                Tuple<IdentidadeTipoControlador,IdentidadeTrabalho>, Void>> fabricaApresentacaoTelaSelecaoInstalacaoOperacaoFertil,
            Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuInstalacao, IdentidadeTipoControlador[], Void>> fabricaApresentacaoTelaSelecaoInstalacaoInstalacaoFertil,
            Factory<PresenterBase<ModeloApresentacaoTelaSelecaoMenuManutencao, IdentidadeTipoControlador, Void>> fabricaApresentacaoTelaSelecaoInstalacaoManutencaoFertil,
            Factory<PresenterBase<ModeloApresentacaoRelatorio, IdentidadeTrabalho, Void>> fabricaApresentacaoRelatorioHidraulico)
        {
            this.navigationController = navigationController;
            this.bus = bus;
            this.fabricaTelaGerenciarTrabalho = fabricaTelaGerenciarTrabalho;
            this.fabricaApresentacaoTelaSelecaoInstalacaoOperacaoFertil = fabricaApresentacaoTelaSelecaoInstalacaoOperacaoFertil;
            this.fabricaApresentacaoTelaSelecaoInstalacaoInstalacaoFertil = fabricaApresentacaoTelaSelecaoInstalacaoInstalacaoFertil;
            this.fabricaApresentacaoTelaSelecaoInstalacaoManutencaoFertil = fabricaApresentacaoTelaSelecaoInstalacaoManutencaoFertil;
            this.fabricaApresentacaoRelatorioHidraulico = fabricaApresentacaoRelatorioHidraulico;
            // All six commands run their handlers on the UI thread, so the property setters and
            // navigation calls they trigger happen there.
            ComandoVoltar = new SynchronizedCommand(Voltar, SynchronizationBehavior.UIThread, true);
            BtnOperacao = new SynchronizedCommand(FuncaoBtnOperacao, SynchronizationBehavior.UIThread, true);
            BtnOperacaoSemPlanejamento = new SynchronizedCommand(FuncaoBtnOperacaoSemPlanejamento, SynchronizationBehavior.UIThread, true);
            BtnInstalacao = new SynchronizedCommand(FuncaoBtnInstalacao, SynchronizationBehavior.UIThread, true);
            BtnManutencao = new SynchronizedCommand(FuncaoBtnManutencao, SynchronizationBehavior.UIThread, true);
            BtnRelatorio = new SynchronizedCommand(FuncaoBtnRelatorio, SynchronizationBehavior.UIThread, true);
            identidadesTiposControlador = new IdentidadeTipoControlador[1];
        }
        /// <summary>
        /// Each command setter returns early when the value is unchanged, so OnPropertyChanged
        /// fires only on a real change.
        /// </summary>
        public ICommand ComandoVoltar { get => comandoVoltar; set { if (Equals(comandoVoltar, value)) { return; } comandoVoltar = value; OnPropertyChanged(); } }
        public ICommand BtnOperacao { get => btnOperacao; set { if (Equals(btnOperacao, value)) { return; } btnOperacao = value; OnPropertyChanged(); } }
        public ICommand BtnOperacaoSemPlanejamento { get => btnOperacaoSemPlanejamento; set { if (Equals(btnOperacaoSemPlanejamento, value)) { return; } btnOperacaoSemPlanejamento = value; OnPropertyChanged(); } }
        public ICommand BtnInstalacao { get => btnInstalacao; set { if (Equals(btnInstalacao, value)) { return; } btnInstalacao = value; OnPropertyChanged(); } }
        public ICommand BtnManutencao { get => btnManutencao; set { if (Equals(btnManutencao, value)) { return; } btnManutencao = value; OnPropertyChanged(); } }
        public ICommand BtnRelatorio { get => btnRelatorio; set { if (Equals(btnRelatorio, value)) { return; } btnRelatorio = value; OnPropertyChanged(); } }

        private bool comPlanejamento;
        /// <summary>
        /// Only BuscarDose writes this, through the private setter. It stays false until a
        /// controller record with DosePlanejada set to true has been read.
        /// </summary>
        public bool ComPlanejamento
        {
            get => comPlanejamento;
            private set
            {
                if (comPlanejamento == value)
                {
                    return;
                }

                comPlanejamento = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The button handlers index [0] of the stored array, so the input needs at least one entry
        /// for them to work.
        /// </summary>
        protected override async Task OnRunStarting(IdentidadeTipoControlador[] input)
        {
            identidadesTiposControlador = input;

            // When no entry has the Fertil application type, idControlador is null. BuscarDose
            // then does nothing and ComPlanejamento keeps its current value.
            idControlador = input.FirstOrDefault(x => x.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao.Fertil);

            await BuscarDose().WithSync();
        }

        /// <summary>
        /// Looks up the Fertil controlling-device record for the session's device and copies its
        /// planned-dose flag into ComPlanejamento. Any failed step returns without changing
        /// ComPlanejamento.
        /// </summary>
        private async Task BuscarDose()
        {
            if (idControlador != null)
            {
                // When the session cannot be obtained, the method ends here silently and the
                // warning is discarded.
                var result = (await bus.Send(new ObterSessaoDoDispositivo()).WithSync());

                if (result.TryGetValue(out var sessaoDoDispositivo, out var avisoParaObterOSessaoDoDispositivo))
                {
                    // Pairs the session's device identity with the selected Fertil controller
                    // type. Only the device part is used in the repository calls below.
                    var identidadeDispositivoControlando = new IdentidadeDispositivoControlando(sessaoDoDispositivo.Identidade.IdentidadeDispositivo, idControlador);

                    // This first attempt only reads an existing record. The obtain-or-initialize
                    // path below runs only when this read fails.
                    var resultToObterControlador =
                    (
                        await RepositorioDispositivoControlandoFertil.Obter(bus,
                            identidadeDispositivoControlando.IdentidadeDispositivo, 
                            identidadeDispositivoControlando.IdentidadeDispositivo, 
                            (IdentidadeTipoControladorFertil)idControlador.Valor)
                        .WithSync()
                    );

                    // On failure, the applying-device record is obtained or initialized before the
                    // controlling record is initialized.
                    if (!resultToObterControlador.TryGetValue(out var dispositivoControlandoFertil, out var avisosParaObter))
                    {
                        var resultToObterAplicador =
                        (await RepositorioDispositivoAplicandoFertil.ObterOuInicializar(bus, 
                            identidadeDispositivoControlando.IdentidadeDispositivo, 
                            identidadeDispositivoControlando.IdentidadeDispositivo)
                        .WithSync());

                        // If the applying device cannot be obtained or initialized, the
                        // controlling record is not created.
                        if (!resultToObterAplicador.TryGetValue(out var aplicador, out var avisosParaObterAplicador))
                        {
                            return;
                        }

                        var resultToObterOuInicializarControlador = 
                            await RepositorioDispositivoControlandoFertil.ObterOuInicializar(bus,
                            identidadeDispositivoControlando.IdentidadeDispositivo,
                            identidadeDispositivoControlando.IdentidadeDispositivo, 
                            (IdentidadeTipoControladorFertil)idControlador.Valor, 
                            new Metre(3)).WithSync();
                        if (!resultToObterOuInicializarControlador.TryGetValue(out dispositivoControlandoFertil, out avisosParaObter))
                        {
                            return;
                        }
                    }

                    // Comparing with true turns a null DosePlanejada into false as well as an
                    // explicit false.
                    ComPlanejamento = dispositivoControlandoFertil.Parametros.DosePlanejada == true;
                }
            }
        }

        /// <summary>
        /// Removes this screen from the navigation stack.
        /// </summary>
        private async Task Voltar()
        {
            await navigationController.PopAsync(this).WithSync();
        }

        /// <summary>
        /// Runs in two steps. The user first chooses a work in the management screen, and only a
        /// non-null result opens the dose-configuration screen.
        /// </summary>
        private async Task FuncaoBtnOperacao()
        {
            // Because PushAsync returns the pushed screen's output, this await ends when the
            // work-management screen finishes. Its result replaces the stored idTrabalho, so the
            // previous choice is offered again next time.
            idTrabalho = await navigationController.PushAsync(fabricaTelaGerenciarTrabalho.Create(), idTrabalho).WithSync();

            if (idTrabalho != null)
            {
                // Passes the first entry of the stored array, not idControlador, together with the
                // chosen work.
                await navigationController.PushAsync(fabricaApresentacaoTelaSelecaoInstalacaoOperacaoFertil.Create(), new Tuple<IdentidadeTipoControlador, IdentidadeTrabalho>(identidadesTiposControlador[0], idTrabalho)).WithSync();
            }
        }
        /// <summary>
        /// Opens the same dose-configuration screen as the operation button but with a null work,
        /// skipping work selection.
        /// </summary>
        private async Task FuncaoBtnOperacaoSemPlanejamento()
        {
            await navigationController.PushAsync(fabricaApresentacaoTelaSelecaoInstalacaoOperacaoFertil.Create(), new Tuple<IdentidadeTipoControlador, IdentidadeTrabalho>(identidadesTiposControlador[0], null)).WithSync();
        }

        /// <summary>
        /// Passes the whole identity array on to the installation menu.
        /// </summary>
        private async Task FuncaoBtnInstalacao()
        {
            await navigationController.PushAsync(fabricaApresentacaoTelaSelecaoInstalacaoInstalacaoFertil.Create(), identidadesTiposControlador).WithSync();
            // Runs again after the installation screen returns so that ComPlanejamento shows the
            // controller parameters as they are now. Example: if DosePlanejada is now true, the
            // flag turns true and the view is notified.
            await BuscarDose().WithSync();
        }

        /// <summary>
        /// The maintenance menu receives only the first entry of the stored array.
        /// </summary>
        private async Task FuncaoBtnManutencao()
        {
            await navigationController.PushAsync(fabricaApresentacaoTelaSelecaoInstalacaoManutencaoFertil.Create(), identidadesTiposControlador[0]).WithSync();
        }

        /// <summary>
        /// Follows the same work-selection step as the operation button and shares idTrabalho with
        /// it. A null result skips the report screen.
        /// </summary>
        private async Task FuncaoBtnRelatorio()
        {
            idTrabalho = await navigationController.PushAsync(fabricaTelaGerenciarTrabalho.Create(), idTrabalho).WithSync();

            if(idTrabalho != null)
            {
                await navigationController.PushAsync(fabricaApresentacaoRelatorioHidraulico.Create(), idTrabalho).WithSync();
            }
        }
    }
}
