/*
 * Shows how full the first product tank of the hydraulic controller model is, and lets the user
 * refill it, open the reservoir configuration screen or go back. Between OnRunStarting and
 * OnRunFinishing it listens to the controller model's property changes and recomputes a rounded
 * percentage for the progress bar. Three commands send the refill request to the controller model
 * and push or pop screens on the shared navigation controller.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

public class ModeloApresentacaoQuantidadeDeProdutoHidraulico : PresentationModelBase<Solribex.Void, Solribex.Void>
{
    private readonly NavigationController navigationController;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoDoReservatorioHidraulico, Solribex.Void, Solribex.Void>> fabricaApresentacaoConfiguracaoReservatorioTaxaFixa;

    private PresenterBase<ModeloApresentacaoConfiguracaoDoReservatorioHidraulico, Solribex.Void, Solribex.Void>? apresentacaoConfiguracaoReservatorioTaxaFixa;

    public ModeloApresentacaoQuantidadeDeProdutoHidraulico(
        Factory<PresenterBase<ModeloApresentacaoConfiguracaoDoReservatorioHidraulico, Solribex.Void, Solribex.Void>> fabricaApresentacaoConfiguracaoReservatorioTaxaFixa,
        NavigationController navigationController,
        ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico)
    {
        this.navigationController = navigationController;
        this.fabricaApresentacaoConfiguracaoReservatorioTaxaFixa = fabricaApresentacaoConfiguracaoReservatorioTaxaFixa;
        ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;

        // Each button gets a SynchronizedCommand with SynchronizationBehavior.Queued, built once
        // here; the setters below only notify bindings if a command is later replaced.
        ComandoAbastecer = new SynchronizedCommand(TaskAbastecer, SynchronizationBehavior.Queued, true);
        ComandoBtnVoltar = new SynchronizedCommand(TaskBtnVoltar, SynchronizationBehavior.Queued, true);
        ComandoConfigurar = new SynchronizedCommand(TaskConfigurar, SynchronizationBehavior.Queued, true);
    }

    /// <summary>
    /// Tank quantity that the progress bar was last computed from; it starts at 0 and only
    /// UpdateProgressBarValue writes it, so the change handler compares new readings against it.
    /// </summary>
    private float nivelAtualDoTanque;

    /// <summary>
    /// Amount requested for refill; TaskAbastecer treats the value -1 as a request to fill tank 1
    /// to its full capacity.
    /// </summary>
    private float abastecer;
    public float Abastecer
    {
        get => this.abastecer;
        set
        {
            if (this.abastecer == value) return;
            this.abastecer = value;
            this.OnPropertyChanged(nameof(Abastecer));
        }
    }

    private double progressBarValue;
    public double ProgressBarValue
    {
        get => this.progressBarValue;
        set
        {
            if (this.progressBarValue == value) return;
            this.progressBarValue = value;
            this.OnPropertyChanged(nameof(ProgressBarValue));
        }
    }

    private ICommand comandoAbastecer = default!;
    public ICommand ComandoAbastecer
    {
        get => this.comandoAbastecer;
        set
        {
            if (object.Equals(this.comandoAbastecer, value)) return;
            this.comandoAbastecer = value;
            this.OnPropertyChanged(nameof(ComandoAbastecer));
        }
    }

    private ICommand comandoConfigurar = default!;
    public ICommand ComandoConfigurar
    {
        get => this.comandoConfigurar;
        set
        {
            if (object.Equals(this.comandoConfigurar, value)) return;
            this.comandoConfigurar = value;
            this.OnPropertyChanged(nameof(ComandoConfigurar));
        }
    }

    private ICommand comandoBtnVoltar = default!;
    public ICommand ComandoBtnVoltar
    {
        get => this.comandoBtnVoltar;
        set
        {
            if (object.Equals(this.comandoBtnVoltar, value)) return;
            this.comandoBtnVoltar = value;
            this.OnPropertyChanged(nameof(ComandoBtnVoltar));
        }
    }

    public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }

    public void UpdateProgressBarValue()
    {

        // Both the capacity and the current quantity are nullable; if either is missing, the
        // progress bar and the stored level keep their previous values.
        if (!ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.CapacidadeDoTanqueP1.HasValue ||
            !ModeloAplicacaoControladorFertilMotorHidraulico.Indicadores.QuantidadeProduto1.HasValue)
        {
            return;
        }

        ProgressBarValue = double.Round(ModeloAplicacaoControladorFertilMotorHidraulico.Indicadores.QuantidadeProduto1.Value / ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.CapacidadeDoTanqueP1.Value * 100);

        // The level is stored after the bar is set, which gives OnIndicadoresPropertyMudou its
        // reference point for the next change.
        nivelAtualDoTanque = ModeloAplicacaoControladorFertilMotorHidraulico.Indicadores.QuantidadeProduto1.Value;
    }

    protected override Task OnRunFinishing()
    {
        // Removes the handler added in OnRunStarting; without it, each new run would add another
        // subscription and the bar would be recomputed once more per change.
        ModeloAplicacaoControladorFertilMotorHidraulico.PropertyChanged -= OnIndicadoresPropertyMudou;
        return Task.CompletedTask;
    }

    protected override Task OnRunStarting(Solribex.Void input)
    {
        // Subscribing before the first refresh means a change that arrives right after the initial
        // computation is still caught.
        ModeloAplicacaoControladorFertilMotorHidraulico.PropertyChanged += OnIndicadoresPropertyMudou;
        UpdateProgressBarValue();
        return Task.CompletedTask;
    }

    private async Task TaskBtnVoltar()
    {
        await this.navigationController.PopAsync(this).WithSync();
    }

    private Task TaskAbastecer()
    {
        // Without the tank-capacity command object or a known capacity there is nothing to send,
        // so the request is dropped without error.
        if (this.ModeloAplicacaoControladorFertilMotorHidraulico.ComandoFertilCapacidadeDoTanque is null ||
            this.ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.CapacidadeDoTanqueP1 is null)
        {
            return Task.CompletedTask;
        }
        // The sentinel -1 is replaced by the capacity: with a capacity of 500, Abastecer -1 sends
        // 500, while Abastecer 120 sends 120. The quantity is set on the command object before
        // ComandoAlterarCapacidadeDoTanque is executed with a null parameter.
        this.ModeloAplicacaoControladorFertilMotorHidraulico.ComandoFertilCapacidadeDoTanque.QuantidadeProduto = this.Abastecer == -1 ?
            this.ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.CapacidadeDoTanqueP1.Value : this.Abastecer;
        this.ModeloAplicacaoControladorFertilMotorHidraulico.ComandoAlterarCapacidadeDoTanque.Execute(null);
        return Task.CompletedTask;
    }

    private void OnIndicadoresPropertyMudou(object? sender, PropertyChangedEventArgs e)
    {
        // A refresh happens only for a change to Indicadores whose quantity is known and has moved
        // at least 0.01 from the stored level. For example, a stored 250 and a new reading of
        // 250.005 differ by 0.005 and are ignored, while 250.02 triggers a refresh.
        if (e.PropertyName != nameof(ModeloAplicacaoControladorFertilMotorHidraulico.Indicadores) ||
            !ModeloAplicacaoControladorFertilMotorHidraulico.Indicadores.QuantidadeProduto1.HasValue || Math.Abs(this.nivelAtualDoTanque - ModeloAplicacaoControladorFertilMotorHidraulico.Indicadores.QuantidadeProduto1.Value) < 0.01f) return;

        UpdateProgressBarValue();
    }

    private async Task TaskConfigurar()
    {
        // The presenter is created on the first Configurar and reused afterwards, so repeated
        // pushes show the same instance and keep its state.
        this.apresentacaoConfiguracaoReservatorioTaxaFixa ??= this.fabricaApresentacaoConfiguracaoReservatorioTaxaFixa.Create();
        await this.navigationController.PushAsync(this.apresentacaoConfiguracaoReservatorioTaxaFixa).WithSync();
    }
}
