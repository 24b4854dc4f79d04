/*
 * Hydraulic variant of the fertilizer configuration screen: when a run starts it stores the device
 * session, selects the position sensor type and sends the initialize and change commands to the
 * controller model, then on finish releases the sensor selection. Both sensor steps look up the
 * spreader application device and fall back to the session's device identity when that lookup
 * fails; a flag keeps them paired so a release only follows a completed selection. Two child
 * presenters, calibration and hydraulic operation, are built once in the constructor and pushed on
 * the navigation stack on demand.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil;

using Mensagens = Solribex.Maquina.Mensagens;

public class ModeloApresentacaoConfiguracaoFertilHidraulico : ModeloApresentacaoConfiguracaoFertil
{
    public SynchronizationContext SynchronizationContext1 { get; }
    private readonly PresenterBase<Configuracao.ModeloApresentacaoTelaSelecaoInstalacaoOperacaoCalibracaoFertil, Void, Void> apresentacaoTesteCalibracaoHidraulico;
    private readonly PresenterBase<ModuloHidraulicoAplicativo.ModeloApresentacaoOperacaoFertilHidraulico, Void, Void> apresentacaoOperacaoFertilHidraulico;
    /// <summary>
    /// Sensor selection service used by both InitializeSensorPosicao and FinalizeSensorPosicao.
    /// </summary>
    private readonly InicializacaoDados.SelecaoTipoSensorPosicao selecaoTipoSensorPosicao;
    /// <summary>
    /// Replaced by the run input in OnRunStarting; the sensor methods return early while it is
    /// null.
    /// </summary>
    private Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados.SessaoDoDispositivo? sessaoDoDispositivo;
    /// <summary>
    /// Set only after a selection call completes and cleared only after a release completes, so
    /// repeated starts do not select twice and a finish without a prior selection does nothing.
    /// </summary>
    private bool sensorPosicaoInicializado;
    /// <summary>
    /// Defaults to SensorGNSS; no code in this class assigns it again, so TipoSensorPosicao always
    /// reads SensorGNSS here.
    /// </summary>
    private TipoSensorPosicao tipoSensor = TipoSensorPosicao.SensorGNSS;
    /// <summary>
    /// Raises PropertyChanged only when the value actually changes; the same pattern is used in the
    /// next property.
    /// </summary>
    public bool Mapa2DInitialized {get => field; set { if (field == value) return; field = value; OnPropertyChanged(nameof(Mapa2DInitialized)); }}
    public bool Mapa3DInitialized {get => field; set { if (field == value) return; field = value; OnPropertyChanged(nameof(Mapa3DInitialized)); }}
    public ModeloApresentacaoConfiguracaoFertilHidraulico(Bus bus, Presentation.View.MessageDialog messageDialog, SynchronizationContext synchronizatonContext, NavigationController navigationController, MonitorDispositivos monitorDispositivos, Factory<PresenterBase<ModuloHidraulicoAplicativo.ModeloApresentacaoOperacaoFertilHidraulico, Void, Void>> fabricaApresentacaoOperacaoFertilHidraulico, Factory<PresenterBase<Configuracao.ModeloApresentacaoTelaSelecaoInstalacaoOperacaoCalibracaoFertil, Void, Void>> fabricaModeloApresentacaoTesteCalibracaoHidraulico, ModeloAplicacaoControladorFertilMotorHidraulico fetilHidraulico, InicializacaoDados.SelecaoTipoSensorPosicao selecaoTipoSensorPosicao) : base(bus, messageDialog, synchronizatonContext, navigationController, monitorDispositivos, fetilHidraulico)
    {
        // Each child presenter is created once here, and the same instance is pushed every time
        // its command runs.
        apresentacaoOperacaoFertilHidraulico = fabricaApresentacaoOperacaoFertilHidraulico.Create();
        ComandoNavegarTelaCalibracao = new SynchronizedCommand(TaskComandoCalibracaoFertil, SynchronizationBehavior.QueueOnBusySkipIfQueuedLevel1);
        SynchronizationContext1 = synchronizatonContext;
        apresentacaoTesteCalibracaoHidraulico = fabricaModeloApresentacaoTesteCalibracaoHidraulico.Create();
        ModeloAplicacaoControladorFertilMotorHidraulico = fetilHidraulico;
        this.selecaoTipoSensorPosicao = selecaoTipoSensorPosicao;
        sessaoDoDispositivo = new Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados.SessaoDoDispositivo();
    }
    public ICommand ComandoNavegarTelaCalibracao { get; }
    public TipoSensorPosicao TipoSensorPosicao => tipoSensor;
    public ModeloAplicacaoControladorFertilMotorHidraulico? ModeloAplicacaoControladorFertilMotorHidraulico { get => field; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(nameof(ModeloAplicacaoControladorFertilMotorHidraulico)); } }
    public Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando.DispositivoControlando<Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposAplicacao.ParametroTipoAplicacaoFertil>? DispositivoControlando { get => field; set { if (field == value) return; field = value; OnPropertyChanged(nameof(DispositivoControlando)); } }
    /// <summary>
    /// The 1 pairs this variant with the application identity; the Nenhum variant uses 0, matching
    /// fabrica1 and fabrica0 in ModeloApresentacaoOpcoesControladorFertil.
    /// </summary>
    protected override Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados.IdentidadeConfiguracaoAplicativo IdentidadeConfiguracaoAplicativo => new(IdentidadeAplicativo, 1);
    public async Task TaskComandoCalibracaoFertil()
    {
        await NavigationController.PushAsync(apresentacaoTesteCalibracaoHidraulico).WithSync();
    }
    public async Task TaskComandoTanqueFertil()
    {
        await NavigationController.PushAsync(apresentacaoOperacaoFertilHidraulico).WithSync();
    }
    /// <summary>
    /// Precedence makes the test (sensor is not AntenaRTK &amp; eletronic) | initialize, with both
    /// operands always evaluated. With initialize true the commands always run; with initialize
    /// false and eletronic true they run unless the sensor is AntenaRTK, which with the fixed
    /// SensorGNSS means they run.
    /// </summary>
    public void InitializeControlador(bool initialize = false, bool eletronic = false)
    {
        if (TipoSensorPosicao != TipoSensorPosicao.AntenaRTK & eletronic | initialize)
        {
            ModeloAplicacaoControladorFertil.ComandoInicializar.Execute(null);
            // Blocks the calling thread for 20 ms between the two commands so they are not issued
            // back to back.
            Thread.Sleep(20);
            ModeloAplicacaoControladorFertil.ComandoAlterarComando.Execute(null);
        }
    }
    /// <summary>
    /// The session must be stored before InitializeSensorPosicao, which reads it. Because that
    /// method is async void, it returns at its first await and InitializeControlador runs without
    /// waiting for the sensor selection to finish.
    /// </summary>
    protected override Task OnRunStarting(Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados.SessaoDoDispositivo input)
    {
        base.OnRunStarting(input).WithSync();
        this.sessaoDoDispositivo = input;
        InitializeSensorPosicao();
        InitializeControlador(initialize: true);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The base finish is awaited before the sensor is released; FinalizeSensorPosicao is async
    /// void, so this task completes without waiting for the release.
    /// </summary>
    protected override async Task OnRunFinishing()
    {
        await base.OnRunFinishing().WithSync();
        FinalizeSensorPosicao();
    }
    protected override Task TaskAlterarEletronica()
    {
        if (ModeloAplicacaoControladorFertil.Controlador == null)
            return Task.CompletedTask;
        if (DispositivoControlando == null)
            return Task.CompletedTask;
        if (DispositivoControlando.Secoes[0].ComponenteTeorico0.IdentidadeComponente == null)
            return Task.CompletedTask;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Fetches the controlling device only when none is held; if the repository result carries no
    /// value, the property is left unchanged and nothing is reported.
    /// </summary>
    protected override async Task TaskObterEletronica()
    {
        if (ModeloAplicacaoControladorFertil.Controlador == null)
            return;
        if (DispositivoControlando == null || DispositivoControlando == new Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando.DispositivoControlando<Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposAplicacao.ParametroTipoAplicacaoFertil>())
        {
            var obter = await Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando.RepositorioDispositivoControlando.Obter<Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposAplicacao.ParametroTipoAplicacaoFertil>(Bus, ModeloAplicacaoControladorFertil.Identidade.IdentidadeDispositivo, ModeloAplicacaoControladorFertil.Identidade).WithSync();
            if (!obter.TryGetValue(out var dado, out _))
            {
                return;
            }

            // Setting the property raises PropertyChanged, so bound views refresh with the loaded
            // device.
            DispositivoControlando = dado;
        }
    }
    private async void InitializeSensorPosicao()
    {
        if (sessaoDoDispositivo == null || sensorPosicaoInicializado)
            return;
        // A null result means the spreader device lookup failed, and the session's device identity
        // is used instead.
        var disp = await TaskObterDispositivoAplicativo().WithSync();
        if (disp == null)
            await selecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(sessaoDoDispositivo.Identidade.IdentidadeDispositivo, TipoSensorPosicao, true, true).WithSync();
        else
            await selecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(disp, disp.Parametros.TipoAntena == TipoSensorPosicao.PosicaoControlador ? tipoSensor : disp.Parametros.TipoAntena ?? TipoSensorPosicao, true, true).WithSync();
        sensorPosicaoInicializado = true;
    }

    private async void FinalizeSensorPosicao()
    {
        // Only releases after a successful InitializeSensorPosicao, using the same sensor type
        // rules with the third argument false.
        if (sessaoDoDispositivo == null || !sensorPosicaoInicializado)
            return;
        var disp = await TaskObterDispositivoAplicativo().WithSync();
        if (disp == null)
            await selecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(sessaoDoDispositivo.Identidade.IdentidadeDispositivo, TipoSensorPosicao, false, true).WithSync();
        else
            await selecaoTipoSensorPosicao.SelecionarTipoSensorPosicao(disp, disp.Parametros.TipoAntena == TipoSensorPosicao.PosicaoControlador ? tipoSensor : disp.Parametros.TipoAntena ?? TipoSensorPosicao, false, true).WithSync();
        sensorPosicaoInicializado = false;
    }
    /// <summary>
    /// Looks up, or initializes, the spreader application device keyed by the controller session's
    /// device identity, passed as both identity arguments.
    /// </summary>
    private async Task<Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo.DispositivoAplicativo<Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos.ParametrosAplicativoSpreader>?> TaskObterDispositivoAplicativo()
    {
        var consultaDispAplicativo = await Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos.RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(Bus, ModeloAplicacaoControladorFertil.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, ModeloAplicacaoControladorFertil.SessaoDoDispositivo.Identidade.IdentidadeDispositivo).NoSync();
        // The failure detail is discarded; callers only see null.
        if (consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out var _))
        {
            return dispositivoAplicativo;
        }

        return null;
    }
}
