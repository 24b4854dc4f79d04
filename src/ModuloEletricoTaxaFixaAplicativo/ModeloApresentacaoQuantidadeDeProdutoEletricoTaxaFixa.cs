/*
 * Backs a tank product-quantity screen. It shows the controller's product 1 quantity as a rounded
 * percentage of tank capacity for a progress bar, writes a refill amount to the controller's
 * tank-capacity command, and navigates back or on to a reservoir configuration screen. The
 * constructor subscribes to the controller's PropertyChanged event. When Indicadores changes and
 * the product 1 quantity has moved at least 0.01 from the last cached level, the percentage is
 * recomputed. The configuration presenter is built from the factory on first use and then reused.
 */
using System;
using System.Threading.Tasks;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoTaxaFixaAplicativo;

public class ModeloApresentacaoQuantidadeDeProdutoEletricoTaxaFixa : PresentationModelBase<Void, Void>
{
    private readonly NavigationController navigationController;
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoDoReservatorioEletricoTaxaFixa, Void, Void>> fabricaApresentacaoConfiguracaoReservatorioTaxaFixa;
    /// <summary>
    /// Stays null until TaskConfigurar first runs. After that the same presenter instance is pushed
    /// every time.
    /// </summary>
    private PresenterBase<ModeloApresentacaoConfiguracaoDoReservatorioEletricoTaxaFixa, Void, Void> apresentacaoConfiguracaoReservatorioTaxaFixa;
    /// <summary>
    /// Holds the product 1 quantity from the last progress bar update, starting at 0.
    /// OnIndicadoresPropertyMudou compares against it to ignore changes smaller than 0.01.
    /// </summary>
    private float nivelAtualDoTanque;
    public ModeloApresentacaoQuantidadeDeProdutoEletricoTaxaFixa(
        Factory<PresenterBase<ModeloApresentacaoConfiguracaoDoReservatorioEletricoTaxaFixa, Void, Void>> fabricaApresentacaoConfiguracaoReservatorioTaxaFixa,
        NavigationController navigationController,
        ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa modeloAplicacaoControladorFertilMotorEletricoTaxaFixa)
    {
        this.navigationController = navigationController;
        this.fabricaApresentacaoConfiguracaoReservatorioTaxaFixa = fabricaApresentacaoConfiguracaoReservatorioTaxaFixa;
        this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa = modeloAplicacaoControladorFertilMotorEletricoTaxaFixa;
        this.ComandoAbastecer = new SynchronizedCommand(this.TaskAbastecer);
        this.ComandoBtnVoltar = new SynchronizedCommand(this.TaskBtnVoltar);
        this.ComandoConfigurar = new SynchronizedCommand(this.TaskConfigurar);

        // This subscription is made once at construction, not in OnRunStarting, so updates arrive
        // whether or not the screen is running.
        ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.PropertyChanged += this.OnIndicadoresPropertyMudou;

    }

    /// <summary>
    /// Holds the refill amount. A value of 0 makes TaskAbastecer fill to the full capacity instead.
    /// </summary>
    private float abastecer;
    public float Abastecer
    {
        get => this.abastecer;
        set
        {
            if (this.abastecer == value)
                return;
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
            if (this.progressBarValue == value)
                return;
            this.progressBarValue = value;
            this.OnPropertyChanged(nameof(ProgressBarValue));
        }
    }

    private System.Windows.Input.ICommand comandoAbastecer;
    /// <summary>
    /// Gets the value of ComandoAbastecer
    /// </summary>
    public System.Windows.Input.ICommand ComandoAbastecer
    {
        get => this.comandoAbastecer;
        set
        {
            if (Equals(this.comandoAbastecer, value))
                return;
            this.comandoAbastecer = value;
            this.OnPropertyChanged(nameof(this.ComandoAbastecer));
        }
    }


    private System.Windows.Input.ICommand comandoConfigurar;
    /// <summary>
    /// Gets the value of ComandoConfigurar
    /// </summary>
    public System.Windows.Input.ICommand ComandoConfigurar
    {
        get => this.comandoConfigurar;
        set
        {
            if (Equals(this.comandoConfigurar, value))
                return;
            this.comandoConfigurar = value;
            this.OnPropertyChanged(nameof(this.ComandoConfigurar));
        }
    }

    private System.Windows.Input.ICommand comandoBtnVoltar;
    /// <summary>
    /// Gets the value of ComandoBtnVoltar
    /// </summary>
    public System.Windows.Input.ICommand ComandoBtnVoltar
    {
        get => this.comandoBtnVoltar;
        set
        {
            if (Equals(this.comandoBtnVoltar, value))
                return;
            this.comandoBtnVoltar = value;
            this.OnPropertyChanged(nameof(this.ComandoBtnVoltar));
        }
    }

    public ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa { get; }
    /// <summary>
    /// Does nothing unless both capacity and quantity are present. Otherwise it computes quantity /
    /// capacity * 100 and rounds it with Math.Round's default to-even rule. For example, 250 of
    /// 1000 gives 25, and 125 of 1000 gives 12.5, which rounds to 12.
    /// </summary>
    public void UpdateProgressBarValue()
    {
        if (!this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Parametros.CapacidadeDoTanqueP1.HasValue || !this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Indicadores.QuantidadeProduto1.HasValue)
            return;

        this.ProgressBarValue = Math.Round(this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Indicadores.QuantidadeProduto1.Value / (float)this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Parametros.CapacidadeDoTanqueP1.Value * 100);
        // Caches the level this bar reflects, so the change handler can skip events that repeat
        // it.
        this.nivelAtualDoTanque = this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Indicadores.QuantidadeProduto1.Value;
    }
    protected async override Task OnRunFinishing()
    {

    }

    protected async override Task OnRunStarting(Void input)
    {


    }

    private async void TaskBtnVoltar()
    {
        await this.navigationController.PopAsync(this).WithSync();
    }

    private Task TaskAbastecer()
    {
        // Returns without effect when the tank-capacity command or the capacity is missing,
        // because the fallback below needs the capacity.
        if (this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ComandoFertilCapacidadeDoTanque == null || !this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Parametros.CapacidadeDoTanqueP1.HasValue)
            return Task.CompletedTask;

        var capacidadeDoTanque = this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ComandoFertilCapacidadeDoTanque;
        // With Abastecer 0 and capacity 500, the quantity becomes 500. With Abastecer 200, it
        // becomes 200.
        capacidadeDoTanque.QuantidadeProduto = this.Abastecer != 0 ? this.Abastecer : this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Parametros.CapacidadeDoTanqueP1.Value;

        // The quantity must be written before this call, since Execute receives only null and no
        // amount.
        this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ComandoAlterarCapacidadeDoTanque.Execute(null);

        return Task.CompletedTask;
    }

    private void OnIndicadoresPropertyMudou(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Returns early for any other property, for a missing quantity, or for a change under 0.01
        // from the cached level. For example, cached 250 and new 250.005 is skipped.
        if (e.PropertyName != nameof(ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Indicadores) || !this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Indicadores.QuantidadeProduto1.HasValue || Math.Abs(nivelAtualDoTanque - ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.Indicadores.QuantidadeProduto1.Value) < 0.01f)
            return;

        this.UpdateProgressBarValue();

    }
    private async void TaskConfigurar()
    {
        // Creates the presenter only on the first call, so later calls push the existing instance
        // again.
        if (this.apresentacaoConfiguracaoReservatorioTaxaFixa == null)
            this.apresentacaoConfiguracaoReservatorioTaxaFixa = this.
                        fabricaApresentacaoConfiguracaoReservatorioTaxaFixa.Create();

        await this.navigationController
                  .PushAsync(this.apresentacaoConfiguracaoReservatorioTaxaFixa)
                  .WithSync();
    }
}
