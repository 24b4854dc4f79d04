/*
 * Runs a timed maximum-RPM test on a hydraulic motor from a screen bound to this model. The start
 * command clears the other test modes on the shared controller model, sends a test-RPM command
 * over the bus and, if the controller accepts it, starts a one-shot timer. When the timer fires,
 * the model returns to the captured synchronization context, ends the test and sends the stop
 * command if the measured RPM is still above a limit. The stop command sends the same message with
 * zeroed values. A bus subscription keeps the spreader parameters in step with device-application
 * changes for the current controller.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Solribex;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.Mensagens.Controladores;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo.Eventos;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

public class ModeloApresentacaoTesteRPMMaximoHidraulico : PresentationModelBase<Void, Void>
{
    private readonly Bus bus;
    private readonly NavigationController navigationController;

    /// <summary>
    /// Holds the bus registration for DispositivoAplicativoAlterado, created in the constructor.
    /// </summary>
    private readonly DisposableContainer disposable;

    private ICommand comandoVoltar;
    private ICommand comandoIniciarTesteFertilTestRpm;
    private ICommand comandoPararTesteFertilTestRpm;
    private bool testeInicializado;
    private ParametrosAplicativoSpreader? parametrosAplicativoSpreader;

    public event EventHandler EventCalibracaoFinalizou;
    public event EventHandler EventCalibracaoInicializando;

    /// <summary>
    /// One timer is reused across runs. OnTimerElapsed is attached on each successful start and
    /// detached when the timer fires or when the stop command runs.
    /// </summary>
    private System.Timers.Timer timer;
    public ModeloApresentacaoTesteRPMMaximoHidraulico(Bus bus,
                                                            NavigationController navigationController,
                                                            SynchronizationContext synchronizationContext,
                                                            ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico,
                                                            ModeloApresentacaoConfiguracaoDoAplicativoHidraulico modeloApresentacaoConfiguracaoDoAplicativoHidraulico)
    {
        this.bus = bus;
        this.navigationController = navigationController;
        SynchronizationContext = synchronizationContext;
        ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;
        // The three commands are built once here. Each wraps an async method of this class, and
        // the property setters raise change notifications.
        ComandoIniciarTesteFertilTestRpm = new SynchronizedCommand(FuncaoCommandoIniciarTesteFertilTestRpm, SynchronizationBehavior.Record, true);
        ComandoPararTesteFertilTestRpm = new SynchronizedCommand(FuncaoComandoPararTesteFertilTestRpm, SynchronizationBehavior.Record, true);
        ComandoVoltar = new SynchronizedCommand(Voltar, SynchronizationBehavior.Record, true);

        DisposableContainer disposable = new DisposableContainer();
        disposable.Add(bus.RegisterEventHandler<DispositivoAplicativoAlterado>(FuncaoEventoDispositivoAplicativoAlterado));

        this.disposable?.Dispose();
        this.disposable = disposable;
        this.ModeloApresentacaoConfiguracaoDoAplicativoHidraulico = modeloApresentacaoConfiguracaoDoAplicativoHidraulico;
        timer = new System.Timers.Timer();
        // The empty handlers mean the Invoke calls in the start, timer and stop paths never hit a
        // null delegate when no view has subscribed.
        EventCalibracaoFinalizou += (_, _) => { return; };
        EventCalibracaoInicializando += (_, _) => { return; };
    }

    public SynchronizationContext SynchronizationContext { get; }

    public ICommand ComandoVoltar
    {
        get => comandoVoltar;
        set
        {
            // This equality guard, repeated in each setter below, raises PropertyChanged only when
            // the value actually changes.
            if (Equals(comandoVoltar, value))
                return;
            comandoVoltar = value;
            OnPropertyChanged("ComandoVoltar");
        }
    }

    public ICommand ComandoIniciarTesteFertilTestRpm
    {
        get => comandoIniciarTesteFertilTestRpm;
        set
        {
            if(Equals(comandoIniciarTesteFertilTestRpm, value) )
                return;
            comandoIniciarTesteFertilTestRpm = value;
            OnPropertyChanged("ComandoIniciarTesteFertilTestRpm");
        }
    }
    public ICommand ComandoPararTesteFertilTestRpm
    {
        get => comandoPararTesteFertilTestRpm;
        set
        {
            if (Equals(comandoPararTesteFertilTestRpm, value))
                return;
            comandoPararTesteFertilTestRpm = value;
            OnPropertyChanged("ComandoPararTesteFertilTestRpm");
        }
    }

    public bool TesteInicializado
    {
        get => testeInicializado;
        set
        {
            if (testeInicializado == value)
                return;
            testeInicializado = value;
            OnPropertyChanged("TesteInicializado");
        }
    }

    public ParametrosAplicativoSpreader? ParametrosAplicativoSpreader
    {
        get => parametrosAplicativoSpreader;
        set
        {
            if (Equals(parametrosAplicativoSpreader, value))
                return;
            parametrosAplicativoSpreader = value;
            OnPropertyChanged("ParametrosAplicativoSpreader");
        }
    }

    public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }
    
    public ModeloApresentacaoConfiguracaoDoAplicativoHidraulico ModeloApresentacaoConfiguracaoDoAplicativoHidraulico { get; }

    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    protected override Task OnRunStarting(Void input)
    {
        return Task.CompletedTask;

    }

    private async Task FuncaoCommandoIniciarTesteFertilTestRpm()
    {
        // Without a controller the start does nothing: no flag changes, no command and no timer.
        if (ModeloAplicacaoControladorFertilMotorHidraulico.Controlador == null)
        {
            return;
        }

        // If the controller status is on, it is switched off first through the controller model's
        // own command.
        if (ModeloAplicacaoControladorFertilMotorHidraulico.Controlador.StatusControlador.Status)
        {
            ModeloAplicacaoControladorFertilMotorHidraulico.ComandoAlterarStatus.Execute(false);
        }

        // The simulated status and the calibration and volume test flags are cleared, so only the
        // RPM test flag is set when the command goes out.
        if (ModeloAplicacaoControladorFertilMotorHidraulico.StatusSimulado)
        {
            ModeloAplicacaoControladorFertilMotorHidraulico.StatusSimulado = false;
        }
        if (ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoCalibra)
        {
            ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoCalibra = false;
        }

        if (ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoVolume)
        {
            ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoVolume = false;
        }

        ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoRpm = true;

        // The timer treats this as seconds. It is sent in the command, and the wait at the end of
        // this method is derived from it.
        var tempoParaMotorRodar = 10f;

        ComandoFertilTestRpm comando = new(ModeloAplicacaoControladorFertilMotorHidraulico.Controlador.Identidade.IdentidadeDispositivo, ModeloAplicacaoControladorFertilMotorHidraulico.Controlador.Identidade, Cadastro.DominioControlador.Mensagens.ModuloBase.ComponentesTeorico.LocalControlador.Fertil, 1000, new (tempoParaMotorRodar), Mensagens.Fertil.EnumProduto.Hidraulica);
        // The reply is awaited, so the timer below starts only after the controller has answered.
        AvisosControlador aviso = await bus.Send(comando).WithSync();

        // Any reply other than ComandoExecutado undoes the RPM test flag and returns before the
        // start event is raised or the timer is started.
        if (aviso != AvisosControlador.ComandoExecutado )
        {
            ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoRpm = false;
            return;
        }

        EventCalibracaoInicializando.Invoke(this, EventArgs.Empty);

        // The interval is the run time plus a 5-second margin, in milliseconds: (10 + 5) * 1000 =
        // 15000 ms.
        timer.Interval = (tempoParaMotorRodar + 5f) * 1000;
        timer.Elapsed += OnTimerElapsed;
        // AutoReset false makes the timer fire once per start.
        timer.AutoReset = false;
        timer.Start();
    }
    private async Task Voltar()
    {
        await navigationController.PopAsync(this).WithSync();
    }
    private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        // Elapsed is raised off the captured context. Send runs the block synchronously on that
        // context, so the flag, the event and the command run where the view expects them.
        SynchronizationContext.Send(_ =>
        {
            // The handler is detached first, so the next start attaches exactly one handler again.
            timer.Elapsed -= OnTimerElapsed;
            timer.Stop();

            ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoRpm = false;
            EventCalibracaoFinalizou.Invoke(this, EventArgs.Empty);

            // The RPM is read after the window has passed. A reading above 10 means the motor is
            // still turning, so the stop command runs; at 10 or below nothing more is sent.
            var rpm = ModeloAplicacaoControladorFertilMotorHidraulico.Sensores.RpmRealUm;
            float rpmLimite = 10;

            if (rpm > rpmLimite)
            {
                // Fazer a parada normal
                ComandoPararTesteFertilTestRpm.Execute(null);
            }

        }, null);
    }
    /// <summary>
    /// The stop command can run from the screen or from the timer. On the timer path,
    /// EventCalibracaoFinalizou is raised twice: once in OnTimerElapsed and once here.
    /// </summary>
    private async Task FuncaoComandoPararTesteFertilTestRpm()
    {
        if (ModeloAplicacaoControladorFertilMotorHidraulico.Controlador == null)
            return;

        ModeloAplicacaoControladorFertilMotorHidraulico.TesteEmDesenvolvimentoRpm = false;
        // Stopping the timer and removing the handler is harmless when no test is running, because
        // removing a handler that is not attached is a no-op.
        timer.Stop();
        timer.Elapsed -= OnTimerElapsed;

        // The same message as the start command, with both values set to zero.
        ComandoFertilTestRpm comando = new(ModeloAplicacaoControladorFertilMotorHidraulico.Controlador.Identidade.IdentidadeDispositivo, ModeloAplicacaoControladorFertilMotorHidraulico.Controlador.Identidade, Cadastro.DominioControlador.Mensagens.ModuloBase.ComponentesTeorico.LocalControlador.Fertil, 0, new (0f), Mensagens.Fertil.EnumProduto.Hidraulica);
        AvisosControlador aviso = await bus.Send(comando).WithSync();

        // The finished event is raised whatever the controller replies.
        EventCalibracaoFinalizou.Invoke(this, EventArgs.Empty);

        if (aviso != AvisosControlador.ComandoExecutado)
            return;
    }

    /// <summary>
    /// Fetches, or creates, the spreader device-application entry for the session device, passing
    /// the same identity for both arguments. A failed lookup returns null and drops the warnings.
    /// </summary>
    private async Task<Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo.DispositivoAplicativo<Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos.ParametrosAplicativoSpreader>?> TaskObterDispositivoAplicativo()
    {
        var consultaDispAplicativo = await Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos.RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(
                                                                    bus,
                                                                    ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                                                    ModeloAplicacaoControladorFertilMotorHidraulico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo).NoSync();
        if (consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out var avisos))
        {
            return dispositivoAplicativo;
        }

        return null;
    }

    private Task FuncaoEventoDispositivoAplicativoAlterado(DispositivoAplicativoAlterado notification, CancellationToken cancellationtoken)
    {
        // Only notifications for the current controller's device are handled; all others complete
        // immediately.
        if (notification.IdentidadeDispositivo != ModeloAplicacaoControladorFertilMotorHidraulico.Controlador?.Identidade.IdentidadeDispositivo)
            return Task.CompletedTask;

        // Rebuilds the parameters from the notification's parameter list. The setter notifies the
        // view only if the result differs by Equals.
        ParametrosAplicativoSpreader = ParametrosAplicativoSpreader.Criar(notification.DispositivoAplicativo.ColecaoParametros.ListaParametros);

        return Task.CompletedTask;
    }
}
