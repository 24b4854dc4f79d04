/*
 * Drives a navigation screen for a positional-motor fertilizer controller. It exposes commands
 * that open child screens (tank setup, calibration menu, simulated speed, alarm list, product
 * dose) and one that pops this screen, plus flags for perspective and navigation view modes. When
 * a run starts, it reads the device session once to learn the work identity, takes the Inicializar
 * and AlterarStatus commands from its input tuples, and subscribes to the monitor's collection of
 * devices working per application. Devices added to that collection get fixed legends and
 * visibility set on the synchronization context. When the run finishes, the subscription is
 * removed.
 */
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao;
    using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Sensores;
    using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
    using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Utils;
    using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
    using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao;
    using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasMenus;
    using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
    using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
    using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
    using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
    using Solribex.Mathematics.Model.Drawing;
    using Solribex.Mathematics.Model.Legends;
    using Solribex.Presentation.View;
    using Solribex.Presentation.View.UseCase;
    /// <summary>
    /// Input is a list of (TypeOfCommand, ICommand) pairs supplied by the caller that starts the
    /// run; there is no meaningful output.
    /// </summary>
    public class ModeloApresentacaoNavegacaoPosicional : PresentationModelBase<Collection<Tuple<TypeOfCommand, ICommand>>, Solribex.Void>
    {
        private readonly NavigationController navigationController;
        private readonly Framework.Aplicacao.Messaging.Bus bus;
        /// <summary>
        /// Each factory's Create is called on every navigation, so each push gets a new presenter
        /// rather than a reused one.
        /// </summary>
        private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoTanque, Tuple<IdentidadeTipoControlador, float[]>, Solribex.Void>>
            fabricaApresentacaoConfiguracaoTanque;
        private readonly Factory
            <PresenterBase<ModuloHidraulicoAplicativo.ModeloApresentacaoVelocidadeSimuladaHidraulico, IdentidadeTipoControlador[], Solribex.Void>>
            fabricaModeloApresentacaoVelocidadeSimulada;
        private readonly Factory<PresenterBase<TelasGeraisDeConfiguracao.ModeloApresentacaoListaDeAlarmes, IdentidadeTrabalho, Solribex.Void>>
            fabricaApresentacaoListaDeAlarmes;
        private readonly Factory
            <PresenterBase<ModeloApresentacaoTelaSelecaoMenuOperacaoCalibracao, IdentidadeTipoControlador, Solribex.Void>>
            fabricaApresentacaoTelaSelecaoMenuOperacaoCalibracao;
        private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoDoseTeorica, Tuple<IdentidadeTipoControlador, IdentidadeTrabalho>, Solribex.Void>>
            fabricaApresentacaoDoseProduto;
        /// <summary>
        /// Starts as a fresh default identity and is replaced only when the session query succeeds
        /// without warnings; the alarm and dose screens receive whatever value is current when they
        /// are opened.
        /// </summary>
        private IdentidadeTrabalho identidadeTrabalho;
        /// <summary>
        /// Fixed Fertil controller type with number 2; the tank, calibration and simulated-speed
        /// navigations build an equal identity inline instead of reusing this field.
        /// </summary>
        private IdentidadeTipoControlador idTipoControlador;
        /// <summary>
        /// Stays null until a session is read successfully; once set, later runs skip the bus
        /// query.
        /// </summary>
        private IdentidadeSessaoDoDispositivo identidadeSessaoDoDispositivo;
        public ModeloApresentacaoNavegacaoPosicional(
            ModeloAplicacaoControladorFertilMotorPosicional
                modeloAplicacaoControladorFertilMotorPosicional,
            SynchronizationContext synchronizationContext,
            MonitorDispositivos monitorDispositivos,
            NavigationController navigationController,
            ServicoStatusEletronicaFertil servicoStatusEletronicaFertil,
            Framework.Aplicacao.Messaging.Bus bus,
            Factory<PresenterBase<ModeloApresentacaoConfiguracaoTanque, Tuple<IdentidadeTipoControlador, float[]>, Solribex.Void>>
                fabricaApresentacaoConfiguracaoTanque,
            Factory
                <PresenterBase<ModuloHidraulicoAplicativo.ModeloApresentacaoVelocidadeSimuladaHidraulico, IdentidadeTipoControlador[], Solribex.Void>>
                fabricaModeloApresentacaoVelocidadeSimulada,
            Factory<PresenterBase<TelasGeraisDeConfiguracao.ModeloApresentacaoListaDeAlarmes, IdentidadeTrabalho, Solribex.Void>>
                fabricaApresentacaoListaDeAlarmes,
            Factory
                <PresenterBase<ModeloApresentacaoTelaSelecaoMenuOperacaoCalibracao, IdentidadeTipoControlador, Solribex.Void>>
                fabricaApresentacaoTelaSelecaoMenuOperacaoCalibracao,
            Factory<PresenterBase<ModeloApresentacaoConfiguracaoDoseTeorica, Tuple<IdentidadeTipoControlador, IdentidadeTrabalho>, Solribex.Void>>
                fabricaApresentacaoDoseProduto)
        {
            this.ModeloAplicacaoControladorFertilMotorPosicional = modeloAplicacaoControladorFertilMotorPosicional;
            this.SynchronizationContext = synchronizationContext;
            this.navigationController = navigationController;
            this.fabricaApresentacaoConfiguracaoTanque = fabricaApresentacaoConfiguracaoTanque;
            this.fabricaApresentacaoListaDeAlarmes = fabricaApresentacaoListaDeAlarmes;
            this.fabricaModeloApresentacaoVelocidadeSimulada = fabricaModeloApresentacaoVelocidadeSimulada;
            this.fabricaApresentacaoTelaSelecaoMenuOperacaoCalibracao =
                fabricaApresentacaoTelaSelecaoMenuOperacaoCalibracao;
            this.fabricaApresentacaoDoseProduto = fabricaApresentacaoDoseProduto;
            this.MonitorDispositivos = monitorDispositivos;
            this.ServicoStatusEletronicaFertil = servicoStatusEletronicaFertil;
            this.bus = bus;
            this.identidadeTrabalho = new IdentidadeTrabalho();
            this.idTipoControlador = new IdentidadeTipoControlador(
                Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao.FabricaIdentidadeTipoAplicacao.Fertil,
                2);
            // Every command here is a SynchronizedCommand with the same behavior and flag
            // arguments; only the action differs.
            this.ComandoSair = new SynchronizedCommand(
                () => navigationController.PopAsync<Collection<Tuple<TypeOfCommand, ICommand>>>(this),
                SynchronizationBehavior.InProgress,
                true);
            this.ComandoTelaConfiguracaoTanque = new SynchronizedCommand(
                this.FuncaoTelaConfiguracaoTanque,
                SynchronizationBehavior.InProgress,
                true);
            this.ComandoTelasDeCalibracao = new SynchronizedCommand(
                this.FuncaoTelasDeCalibracao,
                SynchronizationBehavior.InProgress,
                true);
            this.ComandoTelaAlarmes = new SynchronizedCommand(this.FuncaoTelaAlarmes,
                SynchronizationBehavior.InProgress,
                true);
            this.ComandoTelaVelocidadeSimulada = new SynchronizedCommand(
                this.FuncaoTelaVelocidadeSimulada,
                SynchronizationBehavior.InProgress,
                true);
            this.ComandoTelaDoseProduto = new SynchronizedCommand(this.FuncaoTelaDoseProduto,
                SynchronizationBehavior.InProgress,
                true);
        }
        /// <summary>
        /// Read by the navigation actions to check the controller status, toggle it and read the
        /// product quantities.
        /// </summary>
        public ModeloAplicacaoControladorFertilMotorPosicional ModeloAplicacaoControladorFertilMotorPosicional { get; }
        public ICommand ComandoSair { get; }
        /// <summary>
        /// The setter raises a change notification only when Equals reports a different command;
        /// the other command properties below follow the same pattern.
        /// </summary>
        public ICommand ComandoTelaConfiguracaoTanque
        {
            get => this.comandoTelaConfiguracaoTanque;
            set
            {
                if (Equals(this.comandoTelaConfiguracaoTanque, value)) return;
                this.comandoTelaConfiguracaoTanque = value;
                this.OnPropertyChanged(nameof(this.ComandoTelaConfiguracaoTanque));
            }
        }
        public ICommand ComandoTelaAlarmes
        {
            get => this.comandoTelaAlarmes;
            set
            {
                if (Equals(this.comandoTelaAlarmes, value)) return;
                this.comandoTelaAlarmes = value;
                this.OnPropertyChanged(nameof(this.ComandoTelaAlarmes));
            }
        }
        public ICommand ComandoTelasDeCalibracao
        {
            get => this.comandoTelasDeCalibracao;
            set
            {
                if (Equals(this.comandoTelasDeCalibracao, value)) return;
                this.comandoTelasDeCalibracao = value;
                this.OnPropertyChanged(nameof(this.ComandoTelasDeCalibracao));
            }
        }
        public ICommand ComandoTelaVelocidadeSimulada
        {
            get => this.comandoTelaVelocidadeSimulada;
            set
            {
                if (Equals(this.comandoTelaVelocidadeSimulada, value)) return;
                this.comandoTelaVelocidadeSimulada = value;
                this.OnPropertyChanged(nameof(this.ComandoTelaVelocidadeSimulada));
            }
        }
        public ICommand ComandoTelaDoseProduto
        {
            get => this.comandoTelaDoseProduto;
            set
            {
                if (Equals(this.comandoTelaDoseProduto, value)) return;
                this.comandoTelaDoseProduto = value;
                this.OnPropertyChanged(nameof(this.ComandoTelaDoseProduto));
            }
        }
        public MonitorDispositivos MonitorDispositivos { get; }
        public ServicoStatusEletronicaFertil ServicoStatusEletronicaFertil { get; }
        public SynchronizationContext SynchronizationContext { get; }
        /// <summary>
        /// Changed only through SetPerspectiveMode; while it is true, SetNavigationMode has no
        /// effect.
        /// </summary>
        public bool PerspectiveMode
        {
            get => this.perspectiveMode;
            private set
            {
                if (this.perspectiveMode == value) return;
                this.perspectiveMode = value;
                this.OnPropertyChanged(nameof(this.PerspectiveMode));
            }
        }
        /// <summary>
        /// Starts true because of its field initializer; changed by SetNavigationMode or forced on
        /// by SetPerspectiveMode.
        /// </summary>
        public bool NavigationMode
        {
            get => this.navigationMode;
            private set
            {
                if (this.navigationMode == value) return;
                this.navigationMode = value;
                this.OnPropertyChanged(nameof(this.NavigationMode));
            }
        }
        /// <summary>
        /// Filled from the AlterarStatus input tuple in OnRunStarting; this is separate from the
        /// application model's ComandoAlterarStatus, which the navigation actions execute.
        /// </summary>
        public ICommand ComandoAlterarStatus
        {
            get => this.comandoAlterarStatus;
            set
            {
                if (Equals(this.comandoAlterarStatus, value)) return;
                this.comandoAlterarStatus = value;
                this.OnPropertyChanged(nameof(this.ComandoAlterarStatus));
            }
        }
        /// <summary>
        /// Filled from the Inicializar input tuple in OnRunStarting; the setter is private, so only
        /// a run can change it.
        /// </summary>
        public ICommand ComandoInicializar
        {
            get => this.comandoInicializar;
            private set
            {
                if (Equals(this.comandoInicializar, value)) return;
                this.comandoInicializar = value;
                this.OnPropertyChanged(nameof(this.ComandoInicializar));
            }
        }
        /// <summary>
        /// Turning perspective on also forces navigation on, but turning it off leaves navigation
        /// as it was. For example, with navigation false, SetPerspectiveMode(true) makes both true,
        /// and a later SetPerspectiveMode(false) leaves navigation true.
        /// </summary>
        public void SetPerspectiveMode(bool perspectiveMode)
        {
            if (perspectiveMode)
            {
                // NavigationMode is set before PerspectiveMode, so anything reacting to the
                // perspective change already sees navigation on.
                this.NavigationMode = true;
                this.PerspectiveMode = true;
            }
            else
            {
                this.PerspectiveMode = false;
            }
        }

        public void SetNavigationMode(bool navigationMode)
        {
            // While perspective mode is on, navigation mode is locked and the call is ignored.
            if (this.PerspectiveMode) return;
            this.NavigationMode = navigationMode;
        }
        #region PresentationModelBase Implementations

        protected override async Task OnRunStarting(Collection<Tuple<TypeOfCommand, ICommand>> input)
        {
            // The session is queried only until one query succeeds; after that the stored
            // identities are kept across runs.
            if (this.identidadeSessaoDoDispositivo == null)
            {
                var consulta = await this.bus.Send(new ObterSessaoDoDispositivo()).WithSync();
                // The session is accepted only when a value is present and no warnings came back;
                // otherwise both identities stay as they were, and the next run retries.
                if (consulta.TryGetValue(out var sessaoDoDispositivo, out var avisos) &&
                    avisos == AvisosSessaoDoDispositivo.Nenhum)
                {
                    this.identidadeSessaoDoDispositivo = sessaoDoDispositivo.Identidade;
                    this.identidadeTrabalho = sessaoDoDispositivo.Comando.IdentidadeTrabalho;
                }
            }
            // Paired with the removal in OnRunFinishing, so the handler is attached only while a
            // run is active.
            this.MonitorDispositivos.MonitorDispositivosTrabalhandoPorAplicacao
                .DispositivosTrabalhandoPorAplicacao.CollectionChanged +=
                this.OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada;
            // Only Inicializar and AlterarStatus are used; other command kinds are ignored, and if
            // a kind appears twice, the last pair wins.
            foreach (var tuple in input)
                switch (tuple.Item1)
                {
                    case TypeOfCommand.Inicializar:
                        this.ComandoInicializar = tuple.Item2;
                        break;
                    case TypeOfCommand.AlterarStatus:
                        this.ComandoAlterarStatus = tuple.Item2;
                        break;
                }
        }

        /// <summary>
        /// Detaches the collection handler that OnRunStarting attached, so device changes are no
        /// longer styled after the run ends.
        /// </summary>
        protected override Task OnRunFinishing()
        {
            base.OnRunFinishing();
            this.MonitorDispositivos.MonitorDispositivosTrabalhandoPorAplicacao
                .DispositivosTrabalhandoPorAplicacao.CollectionChanged -=
                this.OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada;
            return Task.CompletedTask;
        }
        #endregion

        #region Private Functions
        private async Task FuncaoTelaConfiguracaoTanque()
        {
            // The null-conditional chain yields null when the controller or its status is missing,
            // and null == true is false, so a toggle happens only when the status is known to be
            // true.
            if (this.ModeloAplicacaoControladorFertilMotorPosicional.Controlador?.StatusControlador?.Status == true)
            {
                this.ModeloAplicacaoControladorFertilMotorPosicional.ComandoAlterarStatus.Execute(null);
            }

            // Missing quantities become 0, so the array always has three entries; for example,
            // quantities 12.5, null and 3 give [12.5, 0, 3].
            var listaTanque = new[]
            {
                this.ModeloAplicacaoControladorFertilMotorPosicional.Indicadores.QuantidadeProduto1 ?? 0,
                this.ModeloAplicacaoControladorFertilMotorPosicional.Indicadores.QuantidadeProduto2 ?? 0,
                this.ModeloAplicacaoControladorFertilMotorPosicional.Indicadores.QuantidadeProduto3 ?? 0
            };

            // The push is awaited, so this command's task completes only after navigation to the
            // tank screen finishes.
            await this.navigationController
                .PushAsync(this.fabricaApresentacaoConfiguracaoTanque.Create(),
                    new Tuple<IdentidadeTipoControlador, float[]>(new IdentidadeTipoControlador(
                            Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao.FabricaIdentidadeTipoAplicacao
                                .Fertil,
                            2),
                        listaTanque))
                .WithSync();
        }
        private async Task FuncaoTelasDeCalibracao()
        {
            // Same rule as the tank screen: toggle the controller status only when it is known to
            // be true.
            if (this.ModeloAplicacaoControladorFertilMotorPosicional.Controlador?.StatusControlador?.Status == true)
            {
                this.ModeloAplicacaoControladorFertilMotorPosicional.ComandoAlterarStatus.Execute(null);
            }
            await this.navigationController.PushAsync(this.fabricaApresentacaoTelaSelecaoMenuOperacaoCalibracao.Create(),
                new IdentidadeTipoControlador(Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao.FabricaIdentidadeTipoAplicacao.Fertil, 2)).WithSync();
        }

        private async Task FuncaoTelaVelocidadeSimulada()
        {
            // Same status check as the other configuration screens before leaving this one.
            if (this.ModeloAplicacaoControladorFertilMotorPosicional.Controlador?.StatusControlador?.Status == true)
            {
                this.ModeloAplicacaoControladorFertilMotorPosicional.ComandoAlterarStatus.Execute(null);
            }

            // The simulated-speed screen takes an array of controller types; here it gets a single
            // element, the Fertil type number 2.
            await this.navigationController.PushAsync(this.fabricaModeloApresentacaoVelocidadeSimulada.Create()
                , [new IdentidadeTipoControlador(Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao.FabricaIdentidadeTipoAplicacao.Fertil, 2)]).WithSync();
        }

        private async Task FuncaoTelaAlarmes()
        {
            // Unlike the configuration screens, opening alarms does not touch the controller
            // status.
            await this.navigationController.PushAsync(
                this.fabricaApresentacaoListaDeAlarmes.Create(), this.identidadeTrabalho).WithSync();
        }

        private async Task FuncaoTelaDoseProduto()
        {
            // Passes the stored controller type together with the current work identity, which is
            // the default one if no session has been read.
            await this.navigationController.PushAsync(this.fabricaApresentacaoDoseProduto.Create(),
                new Tuple<IdentidadeTipoControlador, IdentidadeTrabalho>(this.idTipoControlador, this.identidadeTrabalho)).WithSync();
        }

        #endregion

        #region Variaveis
        /// <summary>
        /// The legends are created once per model instance and the same objects are assigned to
        /// every device added while a run is active.
        /// </summary>
        private readonly LegendWithPaint legendaTelemetriaApontamentoAlarme =
            new LegendaFixa(Colors.Red, new Paint(1, Colors.Red, true));
        private readonly LegendWithPaint legendaTelemetriaApontamentoAlarmeResumida =
            new LegendaCustomColorStrategy(new Color[] { Colors.Red, Colors.Yellow, Colors.Green, Colors.Blue }, 0, 3, 1, true);
        private readonly LegendWithPaint legendaTelemetriaContinua = new LegendaAscendingCustomStrategyFertil(new Color(150, 0, 255, 0),
            new Color(150, 255, 0, 0), 0, 10, 0, 4, true);
        #endregion
        #region EventHandlers
        private void OnDispositivosTrabalhandoPorAplicacao_ColecaoMudada(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Events that carry no new items (Remove, Reset) return here, so in practice the
            // posted switch acts only on Add and Replace, and Move reaches a branch that does
            // nothing.
            if (e.NewItems == null) return;
            // The styling is posted to the stored synchronization context, so it runs later on
            // that context rather than on the thread that raised the event.
            this.SynchronizationContext.Post(_ =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                    case NotifyCollectionChangedAction.Replace:
                        // Each new item is cast to DispositivoTrabalhandoPorAplicacao; an item of
                        // any other type would throw InvalidCastException inside the posted
                        // callback.
                        foreach (DispositivoTrabalhandoPorAplicacao dispositivoTrabalhandoPorAplicacao in
                            e.NewItems)
                        {
                            dispositivoTrabalhandoPorAplicacao.ColecaoApontamentoAlarme.Legenda =
                                this.legendaTelemetriaApontamentoAlarme;
                            // Both alarm collections get legends but are hidden; only continuous
                            // telemetry is left to display, with section legends on.
                            dispositivoTrabalhandoPorAplicacao.ColecaoApontamentoAlarme.Visivel = false;
                            dispositivoTrabalhandoPorAplicacao.ColecaoApontamentoAlarmeResumido.Legenda =
                                this.legendaTelemetriaApontamentoAlarmeResumida;
                            dispositivoTrabalhandoPorAplicacao.ColecaoApontamentoAlarmeResumido.Visivel = false;
                            dispositivoTrabalhandoPorAplicacao.ColecaoTelemetriaContinua.LegendaSecao = true;
                            dispositivoTrabalhandoPorAplicacao.ColecaoTelemetriaContinua.Legenda =
                                this.legendaTelemetriaContinua;
                            // Continuous telemetry is tied to the sensor identity ErroDaDoseUm.
                            dispositivoTrabalhandoPorAplicacao.ColecaoTelemetriaContinua.IdentidadeSensor = FabricaIdentidadeSensorFertil.ErroDaDoseUm;
                        }
                        break;
                    // Removed, moved or reset devices keep whatever legends they were given;
                    // nothing is undone.
                    case NotifyCollectionChangedAction.Remove:
                        break;
                    case NotifyCollectionChangedAction.Move:
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        break;
                }
            }, null);
        }
        #endregion
        #region Fields
        private ICommand comandoTelaConfiguracaoTanque;
        private ICommand comandoTelaAlarmes;
        private ICommand comandoTelasDeCalibracao;
        private ICommand comandoTelaVelocidadeSimulada;
        private ICommand comandoTelaDoseProduto;
        /// <summary>
        /// Navigation mode is on by default, matching the state SetPerspectiveMode(true) forces.
        /// </summary>
        private bool navigationMode = true;
        private ICommand comandoAlterarStatus;
        private ICommand comandoInicializar;
        private bool perspectiveMode;
        #endregion


    }
}
