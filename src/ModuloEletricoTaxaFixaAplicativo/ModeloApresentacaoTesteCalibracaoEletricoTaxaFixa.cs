/*
 * Drives a weight-based calibration test for an electric fixed-rate fertilizer motor from a view.
 * The start command sends a ComandoFertilPeso over the bus with the stored calibration RPM and
 * turn count, then animates ProgressBarWidth from 0 to 500 over the time those turns should take.
 * The stop command sets a volatile flag, which the running loop checks once per second, and sends
 * the same command with its flag false. After the operator types the collected weight, the save
 * command divides it by the turn count and writes the result into the controller model's editable
 * parameters. Start and stop do nothing until InitializarParametrosAplicativoSpreader has loaded
 * the spreader parameters and the controller model has a Controlador.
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
using Solribex.Mathematics.Model.Dimensions.Time;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Threading;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoTaxaFixaAplicativo;

public class ModeloApresentacaoTesteCalibracaoEletricoTaxaFixa : PresentationModelBase<Void, Void>
{
    private readonly Bus                  bus;
    private readonly NavigationController navigationController;
    private readonly SynchronizationContext synchronizationContext;
    private readonly MessageDialog messageDialog;

    /// <summary>
    /// The stop command writes this and the start loop reads it after awaits, so volatile keeps
    /// each read current; every start resets it to false.
    /// </summary>
    private volatile bool                                      cancelTestRequested;
    private          ICommand                                  comandoIniciarTesteFertilPeso;
    private          ICommand                                  comandoPararTesteFertilPeso;
    private          ICommand                                  comandoSalvarNovaCalibracao;
    private          ParametrosAplicativoSpreader              parametrosAplicativoSpreader;
    /// <summary>
    /// Raw text bound to the weight input; it is parsed only when saving, so any string may sit
    /// here.
    /// </summary>
    private          string                                    pesoTotalColetado = "0";
    /// <summary>
    /// Runs on a 0 to 500 scale, the same bound that TestInitialized uses and that a finished test
    /// sets.
    /// </summary>
    private          double                                    progressBarWidth;

    public ModeloApresentacaoTesteCalibracaoEletricoTaxaFixa
        (Bus bus, NavigationController navigationController, SynchronizationContext synchronizationContext, MessageDialog messageDialog, ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa modeloAplicacaoControladorFertilMotorEletricoTaxaFixa)
    {
        this.bus                   = bus;
        this.navigationController  = navigationController;
        this.synchronizationContext = synchronizationContext;
        this.messageDialog         = messageDialog;

        ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa = modeloAplicacaoControladorFertilMotorEletricoTaxaFixa;

        ComandoIniciarTesteFertilPeso =
            new SynchronizedCommand(FuncaoComandoIniciarTesteFertilPeso);
        ComandoPararTesteFertilPeso =
            new SynchronizedCommand(FuncaoComandoPararTesteFertilPeso);
        ComandoSalvarNovaCalibracao =
            new SynchronizedCommand(FuncaoComandoSalvarNovaCalibracao);
    }

    public ICommand ComandoIniciarTesteFertilPeso
    {
        get => comandoIniciarTesteFertilPeso;
        set
        {
            if (Equals(comandoIniciarTesteFertilPeso, value)) return;
            comandoIniciarTesteFertilPeso = value;
            OnPropertyChanged(nameof(ComandoIniciarTesteFertilPeso));
        }
    }

    public ICommand ComandoPararTesteFertilPeso
    {
        get => comandoPararTesteFertilPeso;
        set
        {
            if (Equals(comandoPararTesteFertilPeso, value)) return;
            comandoPararTesteFertilPeso = value;
            OnPropertyChanged(nameof(ComandoPararTesteFertilPeso));
        }
    }

    public ICommand ComandoSalvarNovaCalibracao
    {
        get => comandoSalvarNovaCalibracao;
        set
        {
            if (Equals(comandoSalvarNovaCalibracao, value)) return;
            comandoSalvarNovaCalibracao = value;
            OnPropertyChanged(nameof(ComandoSalvarNovaCalibracao));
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

    public string PesoTotalColetado
    {
        get => pesoTotalColetado;
        set
        {
            if (string.Equals(pesoTotalColetado, value, StringComparison.Ordinal)) return;
            pesoTotalColetado = value;
            OnPropertyChanged(nameof(PesoTotalColetado));
        }
    }

    public double ProgressBarWidth
    {
        get => progressBarWidth;
        set
        {
            // An exact comparison is enough because the value is only ever set to 0, 500 or sums
            // of one fixed step.
            if (progressBarWidth == value) return;
            progressBarWidth = value;
            // TestInitialized is derived from this value, so its change must be announced here as
            // well.
            OnPropertyChanged(nameof(TestInitialized));
            OnPropertyChanged(nameof(ProgressBarWidth));
        }
    }

    public bool TestInitialized
    {
        get
        {
            var value = ProgressBarWidth;

            // True only while a test is running; 0 means idle or stopped and 500 means finished,
            // and both are excluded.
            return value > 0 && value < 500;
        }
    }

    public ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa
        ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa { get; }

    /// <summary>
    /// Fetches or creates the spreader application device for the session's device identity and, on
    /// success, rebuilds ParametrosAplicativoSpreader from its parameter list; on failure the
    /// property keeps its old value. Being async void it cannot be awaited, so a start pressed
    /// before it completes finds the parameters null and returns.
    /// </summary>
    public async void InitializarParametrosAplicativoSpreader()
    {
        var consultaDispAplicativo =
            await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(bus,
                ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.SessaoDoDispositivo.Identidade
                   .IdentidadeDispositivo,
                ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.SessaoDoDispositivo.Identidade
                   .IdentidadeDispositivo).NoSync();
        if (consultaDispAplicativo.TryGetValue(out var dispositivoAplicativo, out var avisos))
        {
            ParametrosAplicativoSpreader =
                ParametrosAplicativoSpreader.Criar(dispositivoAplicativo.Parametros.ListarParametros());
        }
    }

    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    protected override Task OnRunStarting(Void input)
    {
        return Task.CompletedTask;
    }

    private async void FuncaoComandoIniciarTesteFertilPeso()
    {
        // Both guards are needed: the command needs the controller identity, and the RPM and turn
        // count come from the parameters.
        if (ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Controlador == null
         || ParametrosAplicativoSpreader                 == null) return;

        cancelTestRequested = false;

        // Missing values fall back to 300 RPM and 50 turns; the stop command and the save
        // calculation use the same defaults.
        var rpmCalibracao = ParametrosAplicativoSpreader
                                .RpmCalibracao.GetValueOrDefault(300f);

        var quantidadeDeGirosNoTesteMotor =
            ParametrosAplicativoSpreader
               .QuantidadeDeGirosNoTesteMotor.GetValueOrDefault(50);

        var comando = new ComandoFertilPeso(
            ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Controlador.Identidade
               .IdentidadeDispositivo,
            ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Controlador.Identidade,
            true, 0, rpmCalibracao, quantidadeDeGirosNoTesteMotor);

        await bus.Send(comando).NoSync();

        // Expected run time in seconds: turns divided by RPM gives minutes, then times 60. With
        // the defaults, 50 / 300 * 60 = 10 seconds.
        var tempoParaMotorRodar = new Second(quantidadeDeGirosNoTesteMotor
                                               / rpmCalibracao
                                               * 60);

        ProgressBarWidth = 0;

        // The step added each second so the bar reaches 500 at the end; a 10-second run gives 50
        // per step.
        var progress = 500f / tempoParaMotorRodar.Value;

        // The loop makes one pass per elapsed second. A fractional run time adds a pass: 12.5
        // seconds runs 13 passes of 40, and the assignment after the loop brings the bar back to
        // 500.
        for (var i = 0; i < tempoParaMotorRodar.Value; i++)
        {
            // The property changes below must be raised on the captured UI context.
            await ContextSwitcher.SwitchTo(synchronizationContext);

            await Task.Delay(1000).WithSync();

            ProgressBarWidth += progress;

            await Task.Delay(0).WithSync();

            // Cancellation is seen only after the current one-second wait. The stop command has
            // already zeroed the bar, this pass adds one more step, and the next line clears it
            // again.
            if (!cancelTestRequested) continue;

            ProgressBarWidth = 0;

            return;
        }

        await ContextSwitcher.SwitchTo(synchronizationContext);

        // Set exactly rather than summed, so rounding in the steps cannot leave the bar short of
        // 500; at 500 TestInitialized turns false.
        ProgressBarWidth = 500;
    }

    private async void FuncaoComandoPararTesteFertilPeso()
    {
        if (ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Controlador == null
         || ParametrosAplicativoSpreader                 == null) return;

        // Set before any await, so a running start loop sees it at its next check.
        cancelTestRequested = true;

        // Cleared at once, before the command is sent, so the view leaves the running state
        // without waiting for the loop.
        ProgressBarWidth = 0;

        var comando = new ComandoFertilPeso(
            ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Controlador.Identidade
               .IdentidadeDispositivo,
            ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Controlador.Identidade,
            false,
            0, ParametrosAplicativoSpreader.RpmCalibracao.GetValueOrDefault(300f),
            ParametrosAplicativoSpreader.QuantidadeDeGirosNoTesteMotor.GetValueOrDefault(50));

        // Carries the same device identities as the start command, with the flag false.
        await bus.Send(comando).NoSync();
    }

    private void FuncaoComandoSalvarNovaCalibracao()
    {
        if (ParametrosAplicativoSpreader == null) return;

        // Empty, non-numeric, zero, negative and NaN input all fail here; float.TryParse uses the
        // current culture.
        if (!float.TryParse(PesoTotalColetado, out var value)
         || !(value > 0))
        {
            // ShowAsync is not awaited, so the method returns while the dialog is still shown.
            messageDialog.ShowAsync("Preencha o peso coletado");
        }
        else
        {
            messageDialog.ShowAsync("Calibração alterada");
            // Calibration is weight per motor turn: 2.5 collected over the default 50 turns gives
            // 0.05.
            ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ParametrosEditavel
                .CalibracaoProdutoUm = value
                                     / ParametrosAplicativoSpreader
                                          .QuantidadeDeGirosNoTesteMotor
                                          .GetValueOrDefault(50);

            // Runs after the new value is stored in ParametrosEditavel, so the command sees the
            // updated calibration.
            ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa
               .ComandoAlteraParametroFertil.Execute(null);
        }
    }
}
