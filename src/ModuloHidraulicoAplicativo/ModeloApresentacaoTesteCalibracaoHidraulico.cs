/*
 * Drives a hydraulic spreader calibration test screen: it loads spreader parameters, sends a
 * weight-test command over the bus with a calibration rpm and turn count, and uses a timer to
 * signal when the motor should have finished. Once the operator enters the collected weight, it
 * stores weight per turn as the product-one calibration and asks the controller model to apply the
 * change. InitializarParametrosAplicativoSpreader must finish first, because start, stop and save
 * all return early while ParametrosAplicativoSpreader is null. Start and stop share the timer, the
 * Elapsed subscription and the controller's TesteEmDesenvolvimentoCalibra flag.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.ComponentesTeorico;
using Solribex.Maquina.Controladores.ModeloAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Mensagens.ModuloCapacidade;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados.Parametros;
using Solribex.Maquina.Mensagens.ModuloCapacidade.AplicativosSnapShot;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Void = Solribex.Void;
using Timer = System.Timers.Timer;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;
public class ModeloApresentacaoTesteCalibracaoHidraulico : PresentationModelBase<Void, Void>
{
    private readonly Bus bus;
    private readonly NavigationController navigationController;
    /// <summary>
    /// Created once and reused for every test run; each start sets its interval and subscribes the
    /// elapsed handler, and elapse or stop removes it again.
    /// </summary>
    private Timer timer;

    public ModeloApresentacaoTesteCalibracaoHidraulico(Bus bus, NavigationController navigationController, SynchronizationContext synchronizationContext,
        ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico, ModeloApresentacaoConfiguracaoDoAplicativoHidraulico modeloApresentacaoConfiguracaoDoAplicativoHidraulico)
    {
        this.bus = bus;
        this.navigationController = navigationController;
        ComandoVoltar = new SynchronizedCommand(Voltar);
        SynchronizationContext = synchronizationContext;
        ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;
        ComandoIniciarTesteFertilPeso = new SynchronizedCommand(FuncaoComandoIniciarTesteFertilPeso);
        ComandoPararTesteFertilPeso = new SynchronizedCommand(FuncaoComandoPararTesteFertilPeso);
        ComandoSalvarNovaCalibracao = new SynchronizedCommand(FuncaoComandoSalvarNovaCalibracao);
        ModeloApresentacaoConfiguracaoDoAplicativoHidraulico = modeloApresentacaoConfiguracaoDoAplicativoHidraulico;
        // An empty subscriber keeps the event non-null, so the Invoke calls below need no null
        // check.
        EventCalibracaoFinalizou += (_, _) => { };
        timer = new Timer();
    }

    public event EventHandler EventCalibracaoFinalizou;
    public SynchronizationContext SynchronizationContext { get; }

    public ICommand ComandoVoltar { get; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(nameof(ComandoVoltar)); } }
    public ICommand ComandoIniciarTesteFertilPeso { get; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(nameof(ComandoIniciarTesteFertilPeso)); } }
    public ICommand ComandoPararTesteFertilPeso { get; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(nameof(ComandoPararTesteFertilPeso)); } }
    public ICommand ComandoSalvarNovaCalibracao { get; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(nameof(ComandoSalvarNovaCalibracao)); } }

    public ParametrosAplicativoSpreader ParametrosAplicativoSpreader { get; set { if (Equals(field, value)) return; field = value; OnPropertyChanged(nameof(ParametrosAplicativoSpreader)); } }

    /// <summary>
    /// Holds the collected weight as text typed by the operator and is parsed only when saving; it
    /// starts as "0", which the save rejects.
    /// </summary>
    public string PesoTotalColetado { get; set { if (string.Equals(field, value, StringComparison.Ordinal)) return; field = value; OnPropertyChanged(nameof(PesoTotalColetado)); } } = "0";
    public float PesoTotalColetadoCompleto { get; set { if (field == value) return; field = value; OnPropertyChanged(nameof(PesoTotalColetadoCompleto)); } }
    public bool TesteInicializado { get; set { if (field == value) return; field = value; OnPropertyChanged(nameof(TesteInicializado)); } }

    public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }

    public ModeloApresentacaoConfiguracaoDoAplicativoHidraulico ModeloApresentacaoConfiguracaoDoAplicativoHidraulico { get; }

    /// <summary>
    /// The device identity is passed as both identifiers; on success the parameter list is wrapped
    /// into ParametrosAplicativoSpreader, and on failure the property keeps its previous value.
    /// </summary>
    public async void InitializarParametrosAplicativoSpreader()
    {
        var consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(bus, ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo).NoSync();
        if (consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out var _))
        {
            ParametrosAplicativoSpreader = ParametrosAplicativoSpreader.Criar(dispositivoAplicativo.Parametros.ListarParametros());
        }
    }

    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Rebuilds the configuration model's session list as 1..QuantidadeSessao whenever its count
    /// differs, e.g. a count of 4 with three entries becomes 1, 2, 3, 4; a matching count leaves
    /// the list untouched.
    /// </summary>
    protected override Task OnRunStarting(Void input)
    {
        if (ModeloApresentacaoConfiguracaoDoAplicativoHidraulico.ListaQuantidadeSessao.Count != ModeloApresentacaoConfiguracaoDoAplicativoHidraulico.QuantidadeSessao)
        {
            ModeloApresentacaoConfiguracaoDoAplicativoHidraulico.ListaQuantidadeSessao.Clear();
            for (int i = 1; i <= ModeloApresentacaoConfiguracaoDoAplicativoHidraulico.QuantidadeSessao; i++)
            {
                ModeloApresentacaoConfiguracaoDoAplicativoHidraulico.ListaQuantidadeSessao.Add(i);
            }
        }
        return Task.CompletedTask;
    }

    private async void FuncaoComandoIniciarTesteFertilPeso()
    {
        // Without a controller or loaded parameters the command does nothing and no flag is
        // changed.
        if (ModeloAplicacaoControladorFertilMotorHidraulico.Controlador == null || ParametrosAplicativoSpreader == null) return;
        // Switches the controller off and clears the simulated, rpm and volume test modes so that
        // only the calibration test is marked as running.
        if (ModeloAplicacaoControladorFertilMotorHidraulico.Controlador.StatusControlador.Status)
        {
            ModeloAplicacaoControladorFertilMotorHidraulico.ComandoAlterarStatus.Execute(false);
        }
        if (ModeloAplicacaoControladorFertilMotorHidraulico.StatusSimulado)
        {
            ModeloAplicacaoControladorFertilMotorHidraulico.StatusSimulado = false;
        }
        if (ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoRpm)
        {
            ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoRpm = false;
        }
        if (ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoVolume)
        {
            ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoVolume = false;
        }
        ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoCalibra = true;

        // Missing values fall back to 300 rpm and 50 turns.
        var rpmCalibracao = ParametrosAplicativoSpreader.RpmCalibracao ?? 300;
        var quantidadeDeGirosNoTesteMotor = ParametrosAplicativoSpreader.QuantidadeDeGirosNoTesteMotor ?? 50;
        // An rpm at or below the controller's lower limit aborts the test before any command is
        // sent, and the calibration flag is cleared again.
        if (rpmCalibracao <= ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.RpmLimiteMinimoP1)
        {
            ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoCalibra = false;
            return;
        }
        var comando = new ComandoFertilPeso(ModeloAplicacaoControladorFertilMotorHidraulico.Controlador.Identidade.IdentidadeDispositivo, ModeloAplicacaoControladorFertilMotorHidraulico.Controlador.Identidade, LocalControlador.Principal, rpmCalibracao, quantidadeDeGirosNoTesteMotor, EnumProduto.PRODUTO_UM);
        await bus.Send(comando).NoSync();

        // Turns divided by rpm gives minutes, and 60 * 1000 turns that into milliseconds; for
        // example 600 turns at 300 rpm is 2 minutes, 120000 ms, and the interval becomes 123000 ms
        // with the 3-second margin.
        var tempoParaMotorRodar = (quantidadeDeGirosNoTesteMotor / rpmCalibracao) * 60 * 1000;
        timer.Interval = tempoParaMotorRodar + 3000;
        timer.Elapsed += OnTimerElapsed;
        // AutoReset is true, but the elapsed handler stops the timer on its first tick, so
        // completion is reported once per run.
        timer.AutoReset = true;
        timer.Start();
    }
    private void OnTimerElapsed(object sender, ElapsedEventArgs e)
    {
        // Send runs the block synchronously on the captured context, so the flag change and the
        // completion event reach subscribers on that context rather than on the timer's thread.
        SynchronizationContext.Send(_ =>
        {
            timer.Elapsed -= OnTimerElapsed;
            timer.Stop();
            ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoCalibra = false;
            EventCalibracaoFinalizou.Invoke(this, EventArgs.Empty);
        }, null);
    }
    /// <summary>
    /// Cancels the pending timer first so the elapsed handler cannot report completion a second
    /// time, then sends a command with zero rpm and zero turns and reports completion right away.
    /// </summary>
    private async Task FuncaoComandoPararTesteFertilPeso()
    {
        if (ModeloAplicacaoControladorFertilMotorHidraulico.Controlador == null || ParametrosAplicativoSpreader == null) return;
        timer.Stop();
        timer.Elapsed -= OnTimerElapsed;
        var comando = new ComandoFertilPeso(ModeloAplicacaoControladorFertilMotorHidraulico.Controlador.Identidade.IdentidadeDispositivo, ModeloAplicacaoControladorFertilMotorHidraulico.Controlador.Identidade, LocalControlador.Principal, 0, 0, EnumProduto.PRODUTO_UM);
        ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoCalibra = false;
        await bus.Send(comando).NoSync();
        EventCalibracaoFinalizou.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Input that fails to parse with the current culture, or that is zero or negative, leaves
    /// everything unchanged.
    /// </summary>
    private void FuncaoComandoSalvarNovaCalibracao()
    {
        if (ParametrosAplicativoSpreader == null) return;
        if (!float.TryParse(PesoTotalColetado, out var pesoTotalColetado) || !(pesoTotalColetado > 0))
        {

        }
        else
        {
            ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoCalibra = false;
            // Calibration is weight per motor turn, using the same 50-turn fallback as the test
            // start; 25 collected over 50 turns stores 0.5.
            ModeloAplicacaoControladorFertilMotorHidraulico.ParametrosEditavel.CalibracaoProdutoUm = pesoTotalColetado / (ParametrosAplicativoSpreader.QuantidadeDeGirosNoTesteMotor ?? 50);
            // The edited parameters are only applied through the controller model's command;
            // setting CalibracaoProdutoUm alone does not send them.
            ModeloAplicacaoControladorFertilMotorHidraulico.ComandoAlteraParametroFertil.Execute(null);
        }
    }
    private async Task Voltar()
    {
        // Removes this screen from the navigation stack and returns to the previous one.
        await navigationController.PopAsync(this).WithSync();
    }
}
