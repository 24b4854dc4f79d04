/*
 * Runs a fixed 40-second maximum-RPM test on an electric fixed-rate fertilizer motor. The start
 * command sends a ComandoFertilTestRpm with its flag true and advances ProgressBarWidth from 0 to
 * 500 in one-second steps. The stop command sets a volatile flag and sends the same command with
 * the flag false. The constructor subscribes to DispositivoAplicativoAlterado on the bus, and the
 * handler rebuilds ParametrosAplicativoSpreader whenever the changed device is this controller's.
 * The subscription is held in a DisposableContainer that Dispose releases, which ends those
 * updates.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo.Eventos;
using Solribex.Mathematics.Model.Dimensions.Time;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Threading;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoTaxaFixaAplicativo;

public class ModeloApresentacaoTesteRPMMaximoEletricoTaxaFixa : PresentationModelBase<Void ,Void>
{
    private readonly Bus bus;
    private readonly SynchronizationContext synchronizationContext;
    /// <summary>
    /// Holds the bus event subscription; disposing it stops the parameter-change handler.
    /// </summary>
    private readonly DisposableContainer    disposable;

    /// <summary>
    /// The stop command sets this and the start loop reads it after awaits, so volatile keeps each
    /// read current.
    /// </summary>
    private volatile bool                                      cancelTestRequested;
    private          ICommand comandoIniciarTesteFertilTestRpm;
    private          ICommand comandoPararTesteFertilTestRpm;
    private          double progressBarWidth;
    private          ParametrosAplicativoSpreader parametrosAplicativoSpreader;

    public ModeloApresentacaoTesteRPMMaximoEletricoTaxaFixa
        (Bus bus, SynchronizationContext synchronizationContext, ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa
             modeloAplicacaoControladorFertilMotorEletricoTaxaFixa)
    {
        this.bus                    = bus;
        this.synchronizationContext = synchronizationContext;

        ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa = modeloAplicacaoControladorFertilMotorEletricoTaxaFixa;
        ComandoIniciarTesteFertilTestRpm =
            new SynchronizedCommand(FuncaoCommandoIniciarTesteFertilTestRpm);
        ComandoPararTesteFertilTestRpm
            = new SynchronizedCommand(FuncaoComandoPararTesteFertilTestRpm);

        // Built locally and assigned at the end, so the field only ever refers to a container that
        // already holds the subscription.
        var disposable = new DisposableContainer();
        disposable.Add(
            bus.RegisterEventHandler<DispositivoAplicativoAlterado>(
                FuncaoEventoDispositivoAplicativoAlterado));
        this.disposable?.Dispose();
        this.disposable = disposable;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // Releases the event registration so a disposed model stops receiving device changes.
        disposable?.Dispose();
    }


    public ICommand ComandoIniciarTesteFertilTestRpm
    {
        get => comandoIniciarTesteFertilTestRpm;
        set
        {
            if (Equals(comandoIniciarTesteFertilTestRpm, value)) return;
            comandoIniciarTesteFertilTestRpm = value;
            OnPropertyChanged(nameof(ComandoIniciarTesteFertilTestRpm));
        }
    }

    public ICommand ComandoPararTesteFertilTestRpm
    {
        get => comandoPararTesteFertilTestRpm;
        set
        {
            if (Equals(comandoPararTesteFertilTestRpm, value)) return;
            comandoPararTesteFertilTestRpm = value;
            OnPropertyChanged(nameof(ComandoPararTesteFertilTestRpm));
        }
    }

    public double ProgressBarWidth
    {
        get => progressBarWidth;
        set
        {
            if (progressBarWidth == value) return;
            progressBarWidth = value;
            OnPropertyChanged(nameof(TestInitialized));
            OnPropertyChanged(nameof(ProgressBarWidth));
        }
    }

    public bool TestInitialized
    {
        get
        {
            var value = ProgressBarWidth;

            // True only between the start and the end of a run; 0 and 500 both mean no test is
            // running.
            return value > 0 && value < 500;
        }
    }

    public ParametrosAplicativoSpreader ParametrosAplicativoSpreader
    {
        get => parametrosAplicativoSpreader;
        set
        {
            if (Equals(parametrosAplicativoSpreader, value)) return;
            parametrosAplicativoSpreader = value;
            OnPropertyChanged(nameof(ParametrosAplicativoSpreader));
        }
    }

    public ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa
        ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa { get; }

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
        // Unlike the calibration test, this needs no spreader parameters, because the duration and
        // the other command values are fixed here.
        if (ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Controlador == null)
        {
            return;
        }

        cancelTestRequested = false;

        // A fixed 40-second run; the stop command repeats the same value.
        var tempoParaMotorRodar = new Second(40);

        var comando = new ComandoFertilTestRpm(
            ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Controlador.Identidade
               .IdentidadeDispositivo,
            ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Controlador.Identidade,
            true, 0, 1000, tempoParaMotorRodar);

        await bus.Send(comando).NoSync();

        ProgressBarWidth = 0;

        // 500 / 40 = 12.5 is added per second, so 40 passes fill the bar.
        var progress = 500f / tempoParaMotorRodar.Value;

        for (var i = 0; i < tempoParaMotorRodar.Value; i++)
        {
            // Waits first and switches to the UI context afterwards, so the delay does not hold
            // that context and each property change is raised on it.
            await Task.Delay(1000).NoSync();

            await ContextSwitcher.SwitchTo(synchronizationContext);

            ProgressBarWidth += progress;

            await Task.Delay(0).NoSync();

            // The stop command does not clear the bar, so this reset is what returns the view to
            // idle, up to one second after stop is pressed.
            if (!cancelTestRequested) continue;

            ProgressBarWidth = 0;

            return;
        }

        await ContextSwitcher.SwitchTo(synchronizationContext);

        // Set exactly at the end so that summed steps cannot leave the bar anywhere other than
        // 500.
        ProgressBarWidth = 500;
    }

    private async void FuncaoComandoPararTesteFertilTestRpm()
    {
        if (ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Controlador == null)
        {
            return;
        }

        // Set before the send, so the running loop sees it at its next check even if the send is
        // slow.
        cancelTestRequested = true;

        var comando = new ComandoFertilTestRpm(
            ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Controlador.Identidade
               .IdentidadeDispositivo,
            ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Controlador.Identidade,
            false, 0, 1000, new Second(40));

        await bus.Send(comando).NoSync();
    }

    /// <summary>
    /// Fetches or creates the spreader application device for the session identity and returns it,
    /// or returns null when the lookup fails.
    /// </summary>
    private async Task<DispositivoAplicativo<ParametrosAplicativoSpreader>> TaskObterDispositivoAplicativo()
    {
        var consultaDispAplicativo = await
            RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(bus,
                ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.SessaoDoDispositivo
                   .Identidade.IdentidadeDispositivo,
                ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.SessaoDoDispositivo
                   .Identidade.IdentidadeDispositivo).NoSync();

        if (consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out var avisos))
        {
            return dispositivoAplicativo;
        }

        return null;
    }

    private Task FuncaoEventoDispositivoAplicativoAlterado(DispositivoAplicativoAlterado notification,
        CancellationToken cancellationtoken)
    {
        // Only changes to this controller's device update the parameters.
        if (notification.IdentidadeDispositivo != ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Controlador?.Identidade.IdentidadeDispositivo) return Task.CompletedTask;

        // Rebuilt from the notification's parameter collection, so the parameters follow the
        // change without a separate fetch; the setter raises a change only when Equals reports a
        // difference.
        ParametrosAplicativoSpreader =
            ParametrosAplicativoSpreader.Criar(notification.DispositivoAplicativo.ColecaoParametros);

        return Task.CompletedTask;
    }
}
