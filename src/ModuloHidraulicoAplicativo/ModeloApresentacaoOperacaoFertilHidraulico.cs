/*
 * Backs a tank-refill screen for the hydraulic fertilizer controller. It shows the tank level as a
 * whole-number percentage and takes the quantity to load in Abastecer. On the refill command it
 * writes that quantity into the controller's tank-capacity command and executes it. A back command
 * pops this model off the navigation stack, and nivelAtualDoTanque caches the last level drawn so
 * OnIndicadoresPropertyMudou can skip changes under 0.01.
 */
using System.ComponentModel;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Presentation.View.UseCase.PresentationModels;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

public class ModeloApresentacaoOperacaoFertilHidraulico : PresentationModelBase<Void, Void>
{
    private readonly NavigationController navigationController;
    /// <summary>
    /// Last level used by UpdateProgressBarValue; new indicator values are compared against it to
    /// filter out tiny changes.
    /// </summary>
    private float nivelAtualDoTanque;
    
    public ModeloApresentacaoOperacaoFertilHidraulico(
        NavigationController navigationController,
        SynchronizationContext synchronizationContext, 
        PresenterBase<ModeloApresentacaoQuantidadeDeProdutoHidraulico, Void, Void> modeloApresentacaoQuantidadeDeProdutoTaxaFixa, 
        ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico)
    {
        ComandoVoltar = new SynchronizedCommand(Voltar);
        ComandoAbastercer = new SynchronizedCommand(TaskAbastecer);
        this.navigationController = navigationController;
        SynchronizationContext = synchronizationContext;
        ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;
    }

    private System.Windows.Input.ICommand _comandoAbastecer;

    public System.Windows.Input.ICommand ComandoAbastercer
    {
        get => _comandoAbastecer;
        set
        {
            if (Equals(_comandoAbastecer, value)) return;
            _comandoAbastecer = value;
            OnPropertyChanged();
        }
    }
    
    
    
    private System.Windows.Input.ICommand _comandoVoltar;
    
    public System.Windows.Input.ICommand ComandoVoltar
    {
        get => _comandoVoltar;
        set
        {
            if (Equals(_comandoVoltar, value)) return;
            _comandoVoltar = value;
            OnPropertyChanged();
        }
    }
    
    
    

    /// <summary>
    /// Quantity to load; -1 means fill to the full tank capacity, as TaskAbastecer resolves it.
    /// </summary>
    private float _abastecer;
    
    public float Abastecer
    {
        get => _abastecer;
        set
        {
            if (_abastecer == value) return;
            _abastecer = value;
            OnPropertyChanged();
        }
    }

    private double _progressBarValue;
    
    public double ProgressBarValue
    {
        get => _progressBarValue;
        set
        {
            if (_progressBarValue == value) return;
            _progressBarValue = value;
            OnPropertyChanged();
        }
    }

    public SynchronizationContext SynchronizationContext { get; }
    public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }

    public void UpdateProgressBarValue()
    {
        // Does nothing while capacity or current quantity is unknown, leaving the previous
        // percentage shown.
        if (
            !ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.CapacidadeDoTanqueP1.HasValue ||
            !ModeloAplicacaoControladorFertilMotorHidraulico.Indicadores.QuantidadeProduto1.HasValue) return;
        // Quantity over capacity times 100, rounded to a whole number with double.Round: 250 of
        // 800 gives 31.25, shown as 31.
        ProgressBarValue = 
            double.Round(ModeloAplicacaoControladorFertilMotorHidraulico.Indicadores.QuantidadeProduto1.Value / 
                         ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.CapacidadeDoTanqueP1.Value * 100);
        // Cached only after a successful update, so OnIndicadoresPropertyMudou compares against
        // what is actually displayed.
        nivelAtualDoTanque = ModeloAplicacaoControladorFertilMotorHidraulico.Indicadores.QuantidadeProduto1.Value;
    }
    
    

    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    protected override Task OnRunStarting(Void input)
    {
        
        return Task.CompletedTask;
    }
    
    private Task TaskAbastecer()
    {
        // Without the command object or a known capacity there is nothing to send, so the refill
        // request ends here with no effect.
        if ( ModeloAplicacaoControladorFertilMotorHidraulico.ComandoFertilCapacidadeDoTanque is null 
            || !ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.CapacidadeDoTanqueP1.HasValue )
            return Task.CompletedTask;
        
        // With capacity 1200, Abastecer -1 sends 1200 and Abastecer 300 sends 300; the quantity
        // must be written before the command below runs.
        ModeloAplicacaoControladorFertilMotorHidraulico.ComandoFertilCapacidadeDoTanque.QuantidadeProduto =
            Abastecer != -1 ? Abastecer : ModeloAplicacaoControladorFertilMotorHidraulico.Parametros.CapacidadeDoTanqueP1.Value;

        ModeloAplicacaoControladorFertilMotorHidraulico.ComandoAlterarCapacidadeDoTanque.Execute(null);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Pops this model, returning to the screen that pushed it.
    /// </summary>
    private async Task Voltar() => await navigationController.PopAsync(this).WithSync();

    private void OnIndicadoresPropertyMudou(object sender, PropertyChangedEventArgs e)
    {
        // Ignores other property names, a null quantity, or a change below 0.01: with 100.00
        // cached, a new 100.005 is skipped and a new 100.02 triggers an update.
        if (e.PropertyName != nameof(ModeloAplicacaoControladorFertilMotorHidraulico.Indicadores) 
            || ModeloAplicacaoControladorFertilMotorHidraulico.Indicadores.QuantidadeProduto1 == null 
            || Math.Abs(nivelAtualDoTanque - ModeloAplicacaoControladorFertilMotorHidraulico.Indicadores.QuantidadeProduto1!.Value) < 0.01f ) return;
        UpdateProgressBarValue();
    }
}
