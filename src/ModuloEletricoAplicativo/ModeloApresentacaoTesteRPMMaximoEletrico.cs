/*
 * Runs a fixed ten-second maximum-speed test of the electric fertilizer motor and shows its
 * progress. The constructor subscribes to DispositivoAplicativoAlterado on the bus and keeps that
 * registration until Dispose, so ParametrosAplicativoSpreader follows changes to the controller's
 * device. Starting sends ComandoFertilTestRpm at 1000 rpm for 10 s and steps ProgressBarWidth from
 * 0 to 500 once per second. Stopping sets cancelTestRequested, which that loop polls, and sends
 * the same command with zero rpm and zero time. The test commands only need a controller and do
 * not read the parameters.
 */
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.ComponentesTeorico;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Controladores.Mensagens.Fertil.Eventos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo.Eventos;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Threading;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;

public class ModeloApresentacaoTesteRPMMaximoEletrico : PresentationModelBase<Void, Void>
{
    private readonly Bus                bus;
    /// <summary>
    /// The progress loop switches to this context before each change to ProgressBarWidth, so bound
    /// views see the update on it.
    /// </summary>
    private readonly SynchronizationContext synchronizationContext;

    /// <summary>
    /// Holds the event registration made in the constructor. It is disposed with the model so the
    /// handler stops receiving events.
    /// </summary>
    private readonly DisposableContainer disposable;

    public ModeloApresentacaoTesteRPMMaximoEletrico(
        Bus                                  bus
      , SynchronizationContext?              synchronizationContext
      , ModeloApresentacaoConfiguracaoDoAplicativoEletrico modeloApresentacaoConfiguracaoDoAplicativoEletrico
      , Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador.ModeloAplicacaoControladorFertilMotorEletrico  modeloAplicacaoControladorFertilMotorEletrico)
    {
        this.bus                       = bus;
        this.synchronizationContext    = synchronizationContext;
        ModeloApresentacaoConfiguracaoDoAplicativoEletrico = modeloApresentacaoConfiguracaoDoAplicativoEletrico;
        ModeloAplicacaoControladorFertilMotorEletrico = modeloAplicacaoControladorFertilMotorEletrico;

        // The view reaches the start and stop handlers only through these commands.
        ComandoIniciarTesteFertilTestRpm = new
            SynchronizedCommand(FuncaoCommandIniciarTesteFertilTestRpm);

        ComandoPararTesteFertilTestRpm = new
            SynchronizedCommand(FuncaoComandoPararTesteFertilTestRpm);

        var disp = new DisposableContainer();

        // Reagir a um evento transiente
        disp.Add(bus.RegisterEventHandler
                     <DispositivoAplicativoAlterado>(FuncaoEventoDispositivoAplicativoAlterado));

        disposable?.Dispose();

        disposable = disp;
    }

    /// <summary>
    /// Releases the base resources first, then the bus registration.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        disposable?.Dispose();
    }

    /// <summary>
    ///  Trata o eventos de dispositivo aplicativo alterado e atualiza a propriedade ParametroAplicativoSpreader
    /// </summary>
    private Task FuncaoEventoDispositivoAplicativoAlterado(
        DispositivoAplicativoAlterado notification
      , CancellationToken       cancellationtoken)
    {
        // Only events for the controller's device replace the parameters; others are ignored.
        if(notification.IdentidadeDispositivo != ModeloAplicacaoControladorFertilMotorEletrico.Controlador?.Identidade.IdentidadeDispositivo)
            return Task.CompletedTask;

        // Rebuilds the parameters from the event's list. Within this class, this handler is where
        // ParametrosAplicativoSpreader gets filled.
        ParametrosAplicativoSpreader
            = ParametrosAplicativoSpreader.Criar(notification.DispositivoAplicativo.ColecaoParametros
                                                             .ListaParametros);
        return Task.CompletedTask;
    }

    private ICommand? _comandoPararTesteFertilTestRpm;

    public ICommand? ComandoPararTesteFertilTestRpm
    {
        get => _comandoPararTesteFertilTestRpm;
        set
        {
            if(Equals(_comandoPararTesteFertilTestRpm, value)) return;
            _comandoPararTesteFertilTestRpm = value;
            OnPropertyChanged(nameof(ComandoPararTesteFertilTestRpm));
        }
    }

    /// <summary>
    /// Null until the first matching DispositivoAplicativoAlterado event arrives.
    /// </summary>
    private ParametrosAplicativoSpreader? _parametrosAplicativoSpreader;

    public ParametrosAplicativoSpreader? ParametrosAplicativoSpreader
    {
        get => _parametrosAplicativoSpreader;
        set
        {
            if(Equals(_parametrosAplicativoSpreader, value)) return;
            _parametrosAplicativoSpreader = value;
            OnPropertyChanged(nameof(ParametrosAplicativoSpreader));
        }
    }

    public ModeloApresentacaoConfiguracaoDoAplicativoEletrico ModeloApresentacaoConfiguracaoDoAplicativoEletrico { get; }

    public Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador.ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico { get; }

    private double _progressBarWidth;

    public double ProgressBarWidth
    {
        get => _progressBarWidth;
        set
        {
            // TestInitialized is derived from the width, so it is raised with every real change.
            if(_progressBarWidth == value) return;
            _progressBarWidth = value;
            // Notifica mudanças na propriedade calculada
            OnPropertyChanged(nameof(TestInitialized));

            // Notifica mudanças na propriedade
            OnPropertyChanged(nameof(ProgressBarWidth));
        }
    }

    /// <summary>
    /// True only while a test is mid-way: 0 (idle or stopped) and 500 (finished) both give false.
    /// </summary>
    public bool TestInitialized
    {
        get
        {
            var progress = ProgressBarWidth;
            return progress > 0 && progress < 500;
        }
    }

    private ICommand? _comandoIniciarTesteFertilTestRpm;

    public ICommand? ComandoIniciarTesteFertilTestRpm
    {
        get => _comandoIniciarTesteFertilTestRpm;
        set
        {
            if(Equals(_comandoIniciarTesteFertilTestRpm, value)) return;
            _comandoIniciarTesteFertilTestRpm = value;
            OnPropertyChanged(nameof(ComandoIniciarTesteFertilTestRpm));
        }
    }

    /// <summary>
    /// Written by the stop handler and read by the start loop after each tick; volatile so the loop
    /// sees the latest value.
    /// </summary>
    private volatile bool cancelTestRequested;

    /// <summary>
    /// No setup or teardown is done when the run starts or finishes.
    /// </summary>
    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    protected override Task OnRunStarting(Void input)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns early without a controller. The run time is fixed at 10 s and the target at 1000
    /// rpm. The bar therefore gains 500 / 10 = 50 on each of 10 one-second ticks and is then set to
    /// exactly 500.
    /// </summary>
    private async Task FuncaoCommandIniciarTesteFertilTestRpm()
    {
        if(ModeloAplicacaoControladorFertilMotorEletrico.Controlador == null)
        {
            return;
        }

        // Reset before the command so a stop from a previous run does not end this one.
        cancelTestRequested = false;

        var tempoParaMotorRodar = new Mathematics.Model.Dimensions.Time.Second(10);

        var comando = new ComandoFertilTestRpm(ModeloAplicacaoControladorFertilMotorEletrico.Controlador.Identidade
                                                                                            .IdentidadeDispositivo,
                                               ModeloAplicacaoControladorFertilMotorEletrico.Controlador.Identidade,
                                               LocalControlador.AplicativoLocal, 1000, tempoParaMotorRodar,
                                               EnumProduto.Adubo);
        await bus.Send(comando).NoSync();

        ProgressBarWidth = 0;
        var progress = 500 / tempoParaMotorRodar.Value;
        for(var i = 0; i < tempoParaMotorRodar.Value; i++)
        {
            await Task.Delay(1000).NoSync();

            await synchronizationContext.SwitchTo();

            ProgressBarWidth += progress;

            await Task.Delay(0).NoSync();

            // Checked after the increment, so after a stop the bar can advance one more step
            // before it drops to 0 and the loop exits.
            if(cancelTestRequested)
            {
                ProgressBarWidth = 0;
                return;
            }
        }

        await synchronizationContext.SwitchTo();
        ProgressBarWidth = 500;
    }

    /// <summary>
    /// Raises the cancel flag and sends a zero-rpm, zero-second command. It leaves ProgressBarWidth
    /// alone, so the bar returns to 0 only when a running loop reaches its next check.
    /// </summary>
    private async void FuncaoComandoPararTesteFertilTestRpm()
    {
        if(ModeloAplicacaoControladorFertilMotorEletrico.Controlador == null) return;
        cancelTestRequested = true;
        var comando = new ComandoFertilTestRpm(ModeloAplicacaoControladorFertilMotorEletrico.Controlador.Identidade
                                                                                            .IdentidadeDispositivo,
                                               ModeloAplicacaoControladorFertilMotorEletrico.Controlador.Identidade,
                                               LocalControlador.AplicativoLocal, 0,
                                               new Mathematics.Model.Dimensions.Time.Second(0),
                                               EnumProduto.Adubo);
        await bus.Send(comando).NoSync();
    }

    /// <summary>
    /// Fetches, or creates, the application device for the session's device, passing the same
    /// identity twice. It returns the device on success and null on failure, with the warnings
    /// discarded.
    /// </summary>
    private async Task<Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo.DispositivoAplicativo<ParametrosAplicativoSpreader>> TaskObterDispositivoAplicativo()
    {
        //Inicializa os parametros do aplicativo
        var consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader
                                          .ObterOuInicializar(bus, ModeloAplicacaoControladorFertilMotorEletrico.SessaoDoDispositivo
                                                                    .Identidade.IdentidadeDispositivo
                                                                    , ModeloAplicacaoControladorFertilMotorEletrico
                                                                    .SessaoDoDispositivo.Identidade
                                                                    .IdentidadeDispositivo)
                                          .NoSync();
        if(consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out var avisos))
        {
            return dispositivoAplicativo!;
        }
        return null!;
    }

}
