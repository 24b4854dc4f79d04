/*
 * Presentation model for the Fertil start screen. When a run starts it reads the device session,
 * starts the header clock and, once per instance, opens the serial port and waits for the
 * electronics. ObterStrings then fills the operator, vehicle and application names. The
 * application name comes from the device's default configuration value, and that value also
 * decides which controller types the install button offers. The child presenters are built once in
 * the constructor, and the buttons push them onto the navigation stack. The session identity
 * stored by OnRunStarting gates ObterStrings and most buttons, so OnRunStarting has to run first
 * for them to do anything.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Dominio.Mensagens.ModuloOperacao;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo.Aplicativos;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarTrabalho;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.ConfiguracaoAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.DependencyInversion;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.InicializacaoDados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Operadores;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Operadores.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Veiculos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Veiculos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Threading;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil
{
    /// <summary>
    /// The Void input and output mean the screen takes no argument and returns nothing to whoever
    /// pushed it; its results only show up in its own properties and in the session command it
    /// changes.
    /// </summary>
    public class ModeloApresentacaoTelaInicialFertil : PresentationModelBase<Void, Void>
    {
        readonly Bus bus;
        readonly SynchronizationContext synchronizationContext;
        readonly NavigationController navigationController;
        readonly MessageDialog messageDialog;
        readonly ComunicacaoPortaSerial comunicacaoPortaSerial;
        readonly ConfiguracaoTemporaria configuracaoTemporaria;
        readonly PresenterBase<ModeloApresentacaoGerenciamentoTrabalho, IdentidadeTrabalho, IdentidadeTrabalho> apresentacaoTelaGerenciarTrabalho;
        readonly PresenterBase<ModeloApresentacaoOpcoesControladorFertil, Void, Void> apresentacaoOpcoesControladorFertil;
        readonly PresenterBase<ModeloApresentacaoTelaSelecaoInstalacaoFertil, IdentidadeTipoControlador[], Void> apresentacaoTelaSelecaoInstalacaoFertil;
        readonly PresenterBase<ModeloApresentacaoConfiguracaoAplicativoSpreader, Void, Void> apresentacaoConfiguracaoAplicativo;
        readonly PresenterBase<ModeloApresentacaoSelecaoConfiguracao, string, TipoBotaoConfiguracao> apresentacaoTelaSelecaoConfiguracao;
        /// <summary>
        /// Null until OnRunStarting reads a session with no warnings; while it is null,
        /// ObterStrings, the navigation button and the configuration button all return at once.
        /// </summary>
        IdentidadeSessaoDoDispositivo? identidadeSessaoDoDispositivo;
        /// <summary>
        /// Set only by ObterNomeDoAplicativo when the default configuration value is 1 or 2, as a
        /// one-element array; while it is null the install button does nothing.
        /// </summary>
        IdentidadeTipoControlador[]? identidadesTiposControlador;
        /// <summary>
        /// Last job chosen on the job management screen; it is passed back in as that screen's
        /// input and overwritten with its result, including null.
        /// </summary>
        IdentidadeTrabalho? idTrabalho;
        /// <summary>
        /// Becomes true only after the port connects and AguardarEletronica completes, so later
        /// runs of this instance skip reopening; any failure leaves it false and the next run tries
        /// again.
        /// </summary>
        bool configuracaoPortaSerialFeita;
        ICommand btnVoltar;
        ICommand btnNavegacao;
        ICommand btnGerenciar;
        ICommand btnConfiguracao;
        ICommand btnInstalar;
        string nomeOperador;
        string nomeVeiculo;
        string nomeDoAplicativo;
        bool isAplicativoEnabled;

        public ModeloApresentacaoTelaInicialFertil(Bus bus,
                                   SynchronizationContext synchronizationContext,
                                   NavigationController navigationController,
                                   InformacaoHeader informacaoHeader,
                                   MessageDialog messageDialog,
                                   ComunicacaoPortaSerial comunicacaoPortaSerial,
                                   ConfiguracaoTemporaria configuracaoTemporaria,
                                   Factory<PresenterBase<ModeloApresentacaoGerenciamentoTrabalho,
                                                         IdentidadeTrabalho, IdentidadeTrabalho>> fabricaTelaGerenciarTrabalho,
                                   Factory<PresenterBase<ModeloApresentacaoOpcoesControladorFertil, Void, Void>> fabricaOpcoesControladorFertil,
                                   Factory<PresenterBase<ModeloApresentacaoConfiguracaoAplicativoSpreader, Void, Void>> fabricaApresentacaoConfiguracaoAplicativo,
                                   Factory<PresenterBase<ModeloApresentacaoTelaSelecaoInstalacaoFertil, IdentidadeTipoControlador[], Void>> fabricaApresentacaoTelaSelecaoInstalacaoFertil,
                                   Factory<PresenterBase<ModeloApresentacaoSelecaoConfiguracao, string, TipoBotaoConfiguracao>> fabricaApresentacaoTelaSelecaoConfiguracao)
        {
            this.bus = bus;
            this.synchronizationContext = synchronizationContext;
            this.navigationController = navigationController;
            this.messageDialog = messageDialog;
            this.comunicacaoPortaSerial = comunicacaoPortaSerial;
            this.configuracaoTemporaria = configuracaoTemporaria;

            InformacaoHeader = informacaoHeader;

            // Each button handler is wrapped in a SynchronizedCommand and assigned through its
            // property, so bound views get a change notification.
            BtnVoltar = new SynchronizedCommand(TaskBtnVoltar);
            BtnNavegacao = new SynchronizedCommand(TaskBtnNavegacao);
            BtnGerenciar = new SynchronizedCommand(TaskBtnGerenciar);
            BtnConfiguracao = new SynchronizedCommand(TaskBtnConfiguracao);
            BtnInstalar = new SynchronizedCommand(TaskBtnInstalar);

            // Each child presenter is created once per instance, and the same object is pushed
            // every time its button is pressed.
            apresentacaoTelaGerenciarTrabalho = fabricaTelaGerenciarTrabalho.Create();
            apresentacaoOpcoesControladorFertil = fabricaOpcoesControladorFertil.Create();
            apresentacaoConfiguracaoAplicativo = fabricaApresentacaoConfiguracaoAplicativo.Create();
            apresentacaoTelaSelecaoInstalacaoFertil = fabricaApresentacaoTelaSelecaoInstalacaoFertil.Create();
            apresentacaoTelaSelecaoConfiguracao = fabricaApresentacaoTelaSelecaoConfiguracao.Create();
        }

        /// <summary>
        /// Each of the bound properties below compares the new value with the stored one and raises
        /// PropertyChanged only when they differ, so assigning the same command or value twice
        /// gives no extra notification.
        /// </summary>
        public ICommand BtnVoltar
        {
            get => btnVoltar;
            set
            {
                if (Equals(btnVoltar, value)) return;
                btnVoltar = value;
                OnPropertyChanged(nameof(BtnVoltar));
            }
        }

        public ICommand BtnNavegacao
        {
            get => btnNavegacao;
            set
            {
                if (Equals(btnNavegacao, value)) return;
                btnNavegacao = value;
                OnPropertyChanged(nameof(BtnNavegacao));
            }
        }

        public ICommand BtnGerenciar
        {
            get => btnGerenciar;
            set
            {
                if (Equals(btnGerenciar, value)) return;
                btnGerenciar = value;
                OnPropertyChanged(nameof(BtnGerenciar));
            }
        }

        public ICommand BtnConfiguracao
        {
            get => btnConfiguracao;
            set
            {
                if (Equals(btnConfiguracao, value)) return;
                btnConfiguracao = value;
                OnPropertyChanged(nameof(BtnConfiguracao));
            }
        }

        public ICommand BtnInstalar
        {
            get => btnInstalar;
            set
            {
                if (Equals(btnInstalar, value)) return;
                btnInstalar = value;
                OnPropertyChanged(nameof(BtnInstalar));
            }
        }

        public string NomeOperador
        {
            get => nomeOperador;
            set
            {
                // The static string.Equals compares by ordinal and accepts nulls, so setting null
                // over null sends no notification.
                if (string.Equals(nomeOperador, value)) return;
                nomeOperador = value;
                OnPropertyChanged(nameof(NomeOperador));
            }
        }

        public string NomeVeiculo
        {
            get => nomeVeiculo;
            set
            {
                if (string.Equals(nomeVeiculo, value)) return;
                nomeVeiculo = value;
                OnPropertyChanged(nameof(NomeVeiculo));
            }
        }

        public string NomeDoAplicativo
        {
            get => nomeDoAplicativo;
            set
            {
                if (string.Equals(nomeDoAplicativo, value)) return;
                nomeDoAplicativo = value;
                OnPropertyChanged(nameof(NomeDoAplicativo));
            }
        }

        public bool IsAplicativoEnabled
        {
            get => isAplicativoEnabled;
            set
            {
                if (isAplicativoEnabled == value) return;
                isAplicativoEnabled = value;
                OnPropertyChanged(nameof(IsAplicativoEnabled));
            }
        }

        public InformacaoHeader InformacaoHeader { get; }

        /// <summary>
        /// Loads the operator and vehicle names first and the application name second, one after
        /// the other. Both steps return at once while the session identity is null, so calling this
        /// before OnRunStarting has filled it changes nothing.
        /// </summary>
        public async void ObterStrings()
        {
            await ObterNomeOperadorFertil().WithSync();
            await ObterNomeDoAplicativo().WithSync();
        }

        protected override async Task OnRunStarting(Void input)
        {
            // The identity is kept only when the query succeeds with
            // AvisosSessaoDoDispositivo.Nenhum; any warning leaves the field as it was.
            var consulta = await bus.Send(new ObterSessaoDoDispositivo()).WithSync();
            if (consulta.TryGetValue(out var sessaoDoDispositivo, out var avisosSessaoDoDispositivo) &&
                        avisosSessaoDoDispositivo == AvisosSessaoDoDispositivo.Nenhum)
            {
                identidadeSessaoDoDispositivo = sessaoDoDispositivo.Identidade;
            }

            InformacaoHeader.StartHorario();

            // Because of the flag, a second run of the same instance after a successful open skips
            // the port entirely.
            if (!configuracaoPortaSerialFeita)
            {
                await TaskAbrirPortaSerial().WithSync();
            }
        }

        /// <summary>
        /// The run ends by disposing through the base class, and it completes at once.
        /// </summary>
        protected override Task OnRunFinishing()
        {
            base.Dispose();
            return Task.CompletedTask;
        }

        async Task TaskBtnVoltar()
        {
            await navigationController.PopAsync(this).WithSync();
        }

        async Task TaskAbrirPortaSerial()
        {
            // The session is queried again here instead of reusing the stored identity, because
            // the connection needs the device identity from the current session.
            var consulta = await bus.Send(new ObterSessaoDoDispositivo()).WithSync();
            if (!consulta.TryGetValue(out var sessaoDoDispositivo, out var aviso))
            {
                // The warning value is shown as the dialog text; the method returns without
                // touching the port, so the flag stays false.
                await messageDialog.ShowAsync("Sessao do Dispositivo fechada", aviso.ToString(), EventLevel.Error).WithSync();
                return;
            }

            // Identity of Spreader application configuration number 1, passed to
            // AguardarEletronica after a successful connect.
            var idAplicacaoAplicativo = new IdentidadeConfiguracaoAplicativo(FabricaIdentidadeAplicativo.Spreader, 1);
            var porta = configuracaoTemporaria.NomePorta;
            // The port name comes from ConfiguracaoTemporaria and the speed is fixed at 115200.
            var ok = await comunicacaoPortaSerial.ConectarPortaSerial(sessaoDoDispositivo.Identidade.IdentidadeDispositivo, porta, 115200).WithSync();
            if (!ok)
            {
                // Here the port name is the dialog title; the flag stays false, so the next run
                // retries the connection.
                await messageDialog.ShowAsync(porta, "Porta Fechada", EventLevel.Error).WithSync();
            }
            else
            {
                // The flag is set only after this wait completes; the value 10 is passed as its
                // last argument.
                await comunicacaoPortaSerial.AguardarEletronica(sessaoDoDispositivo.Identidade.IdentidadeDispositivo, idAplicacaoAplicativo, 10).WithSync();
                configuracaoPortaSerialFeita = true;
            }
        }

        async Task ObterNomeDoAplicativo()
        {
            if (identidadeSessaoDoDispositivo == null)
            {
                return;
            }

            // The device identity is passed as both arguments to ObterOuInicializar.
            var result = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(bus, identidadeSessaoDoDispositivo.IdentidadeDispositivo,
                                                                 identidadeSessaoDoDispositivo.IdentidadeDispositivo).WithSync();

            // A result with any warning other than Nenhum leaves the name, the enabled flag and
            // the controller types unchanged.
            if (result.TryGetValue(out var dispositivoAplicativo, out var avisoDispApp) &&avisoDispApp == AvisosDispositivoAplicativo.Nenhum)
            {
                // The controller type number matches the configuration value. For example, value 1
                // gives "Fertil Hidráulico" and type (Fertil, 1), and value 2 gives "Fertil
                // Elétrico" and type (Fertil, 2).
                if (dispositivoAplicativo.ConfiguracaoPadrao.Valor == 1)
                {
                    NomeDoAplicativo = "Fertil Hidráulico";
                    IsAplicativoEnabled = true;
                    var identidadeTipoControlador = new IdentidadeTipoControlador(FabricaIdentidadeTipoAplicacao.Fertil, 1);
                    identidadesTiposControlador = [identidadeTipoControlador];
                }
                else if (dispositivoAplicativo.ConfiguracaoPadrao.Valor == 2)
                {
                    NomeDoAplicativo = "Fertil Elétrico";
                    IsAplicativoEnabled = true;
                    var identidadeTipoControlador = new IdentidadeTipoControlador(FabricaIdentidadeTipoAplicacao.Fertil, 2);
                    identidadesTiposControlador = [identidadeTipoControlador];
                }
                else
                {
                    // Any other value disables the application and opens the configuration screen.
                    // identidadesTiposControlador is not cleared here, so a type set by an earlier
                    // call stays available to the install button.
                    NomeDoAplicativo = "Selecione Tipo de Controlador";
                    IsAplicativoEnabled = false;
                    // Execution moves onto the stored synchronization context before the push, so
                    // the navigation runs there.
                    await synchronizationContext.SwitchTo();
                    await navigationController.PushAsync(apresentacaoConfiguracaoAplicativo).WithSync();
                }
            }
        }

        async Task ObterNomeOperadorFertil()
        {
            if (identidadeSessaoDoDispositivo == null)
            {
                return;
            }

            // This query uses the device identity and the stored session identity instead of the
            // parameterless query OnRunStarting sends.
            var retornoSessaoIniciada = await bus.Send(new ObterSessaoDoDispositivo(identidadeSessaoDoDispositivo.IdentidadeDispositivo,
                                                                                    identidadeSessaoDoDispositivo)).WithSync();
            if (retornoSessaoIniciada.TryGetValue(out var sessaoDoDispositivo, out var avisosSessaoDoDispositivo) &&
                                                              avisosSessaoDoDispositivo == AvisosSessaoDoDispositivo.Nenhum)
            {
                // The operator is looked up only when the session command names one; a failed
                // lookup leaves NomeOperador as it was.
                if (sessaoDoDispositivo.Comando.IdentidadeOperador != null)
                {
                    var consultaOperador = await bus.Send(new ObterOperador(identidadeSessaoDoDispositivo.IdentidadeDispositivo,
                                                sessaoDoDispositivo.Comando.IdentidadeOperador)).WithSync();
                    if (consultaOperador.TryGetValue(out Operador operador, out AvisosOperador avisosOperador) &&
                        avisosOperador == AvisosOperador.Nenhum)
                    {
                        NomeOperador = operador.Nome;
                    }
                }

                // The vehicle works the same way as the operator: no identity or a lookup with
                // warnings leaves NomeVeiculo unchanged.
                if (sessaoDoDispositivo.Comando.IdentidadeVeiculo != null)
                {
                    var consultaVeiculo = await bus.Send(new ObterVeiculo(identidadeSessaoDoDispositivo.IdentidadeDispositivo,
                                                sessaoDoDispositivo.Comando.IdentidadeVeiculo)).WithSync();
                    if (consultaVeiculo.TryGetValue(out Veiculo veiculo, out AvisosVeiculo avisosVeiculo) &&
                        avisosVeiculo == AvisosVeiculo.Nenhum)
                    {
                        NomeVeiculo = veiculo.Nome;
                    }
                }
            }
        }

        /// <summary>
        /// Flow for this button: choose a job, write it into the session command, then open the
        /// controller options screen.
        /// </summary>
        async void TaskBtnNavegacao()
        {
            if (identidadeSessaoDoDispositivo == null) return;

            // The previous job is passed in as the starting input, and the screen's result
            // replaces it.
            idTrabalho = await navigationController.PushAsync(apresentacaoTelaGerenciarTrabalho, idTrabalho).WithSync();
            // A null result (no job chosen) ends the flow, and the stored job is now null.
            if (idTrabalho == null)
            {
                return;
            }

            var retornoSessaoIniciada = await bus.Send(new ObterSessaoDoDispositivo(
                                    identidadeSessaoDoDispositivo.IdentidadeDispositivo, identidadeSessaoDoDispositivo)).WithSync();
            if (retornoSessaoIniciada.TryGetValue(out SessaoDoDispositivo sessaoDoDispositivo, out AvisosSessaoDoDispositivo avisosSessaoDoDispositivo) &&
                                                   avisosSessaoDoDispositivo == AvisosSessaoDoDispositivo.Nenhum)
            {
                // The job is set on the command object read from the session and then sent whole
                // in AlterarComandoSessaoDoDispositivo. The options screen opens only if that
                // change returns Nenhum.
                sessaoDoDispositivo.Comando.IdentidadeTrabalho = idTrabalho;
                var cmd = new AlterarComandoSessaoDoDispositivo(identidadeSessaoDoDispositivo.IdentidadeDispositivo,
                    sessaoDoDispositivo.Identidade, sessaoDoDispositivo.Comando);
                var resultado = await bus.Send(cmd).WithSync();
                if (resultado == AvisosSessaoDoDispositivo.Nenhum)
                {
                    await navigationController.PushAsync(apresentacaoOpcoesControladorFertil).WithSync();
                }
                else
                {
                    // A failed change is only written to the debug output; the user stays on this
                    // screen.
                    System.Diagnostics.Debug.WriteLine("Erro alterando sessão de dispositivo");
                }
            }
        }

        /// <summary>
        /// Removes this screen from the navigation stack; the returned task is not awaited.
        /// </summary>
        void TaskBtnGerenciar()
        {
            navigationController.PopAsync(this);
        }

        /// <summary>
        /// The install screen receives the controller types chosen by ObterNomeDoAplicativo. Until
        /// a configuration value of 1 or 2 has been read, the button does nothing.
        /// </summary>
        async void TaskBtnInstalar()
        {
            if (identidadesTiposControlador != null)
            {
                await navigationController.PushAsync(apresentacaoTelaSelecaoInstalacaoFertil, identidadesTiposControlador).WithSync();
            }
        }

        async void TaskBtnConfiguracao()
        {
            if (identidadeSessaoDoDispositivo == null) return;

            // The title text is the selection screen's input, and the button the user pressed
            // comes back as the result.
            var botaoClickado = await navigationController.PushAsync(apresentacaoTelaSelecaoConfiguracao, "Configurar Aplicativo Fertil").WithSync();

            switch (botaoClickado)
            {
                // Only the Aplicativo choice goes on to the application configuration screen;
                // Aplicacoes, Equipamento, Excluir and any other value leave this screen as it is.
                case TipoBotaoConfiguracao.Aplicativo:
                    await navigationController.PushAsync(apresentacaoConfiguracaoAplicativo).WithSync();
                    break;
                case TipoBotaoConfiguracao.Aplicacoes:
                    break;
                case TipoBotaoConfiguracao.Equipamento:
                    break;
                case TipoBotaoConfiguracao.Excluir:
                    break;
            }
        }
    }
}
