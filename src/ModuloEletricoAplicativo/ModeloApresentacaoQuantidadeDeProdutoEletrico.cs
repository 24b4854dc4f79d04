/*
 * Drives a tank-refill screen for the electric-motor fertilizer controller, showing the product-1
 * level as a percentage and offering refill, back and reservoir-configuration commands. On run
 * start it subscribes to the controller's PropertyChanged and computes the bar once; on run finish
 * it removes that handler, so it is attached only while the screen runs. Changes to Indicadores
 * recompute the bar only when the quantity has moved by at least 0.01 from the value kept in
 * nivelAtualDoTanque. Refilling writes a quantity into the controller's tank-capacity command and
 * executes it.
 */
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;

using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex;
using Configuracao.Instalacao.Instalacao;
using Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Presentation.View;
using Presentation.View.UseCase;
using static System.Threading.Tasks.Task;

public class ModeloApresentacaoQuantidadeDeProdutoEletrico
    : PresentationModelBase<Void, Void>
{
    private readonly NavigationController navigationController;
    /// <summary>
    /// Created once from the factory in the constructor, so every TaskConfigurar push reuses the
    /// same presenter instance.
    /// </summary>
    private PresenterBase<ModeloApresentacaoConfiguracaoDoReservatorio, IdentidadeTipoControlador[], Void> apresentacaoConfiguracaoReservatorio;
    /// <summary>
    /// Last product-1 quantity used to compute the bar; it starts at 0 and changes only when both
    /// quantity and capacity are present.
    /// </summary>
    private float nivelAtualDoTanque;

    public ModeloApresentacaoQuantidadeDeProdutoEletrico(NavigationController navigationController, ModeloAplicacaoControladorFertilMotorEletrico modeloAplicacaoControladorFertilMotorEletrico, Factory<PresenterBase<ModeloApresentacaoConfiguracaoDoReservatorio, IdentidadeTipoControlador[], Void>> fabricaApresentacaoConfiguracaoReservatorio)
    {
        this.navigationController = navigationController;
        apresentacaoConfiguracaoReservatorio = fabricaApresentacaoConfiguracaoReservatorio.Create();
        ModeloAplicacaoControladorFertilMotorEletrico = modeloAplicacaoControladorFertilMotorEletrico;
        ComandoAbastecer = new SynchronizedCommand(TaskAbastecer, SynchronizationBehavior.Block);
        ComandoBtnVoltar = new SynchronizedCommand(TaskBtnVoltar, SynchronizationBehavior.Block);
        ComandoConfigurar = new SynchronizedCommand(TaskConfigurar, SynchronizationBehavior.Block);
    }

    public ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico { get; }

    /// <summary>
    /// Refill quantity entered by the user; the default 0 makes TaskAbastecer fill to the full
    /// capacity.
    /// </summary>
    private float abastecer = 0;

    public float Abastecer
    {
        get => abastecer;

        set
        {
            if (abastecer == value) 
                return;

            abastecer = value;
            OnPropertyChanged();
        }
    }

    private double progressBarValue;

    public double ProgressBarValue
    {
        get => progressBarValue;

        set
        {
            if (progressBarValue == value)
                return;

            progressBarValue = value;
            OnPropertyChanged();
        }
    }
    
    private ICommand comandoAbastecer = null!;

    public ICommand ComandoAbastecer
    {
        get => comandoAbastecer;
        set
        {
            if (Equals(comandoAbastecer, value)) 
                return;

            comandoAbastecer = value;
            OnPropertyChanged();
        }
    }
    
    private ICommand comandoConfigurar = null!;

    public ICommand ComandoConfigurar
    {
        get => comandoConfigurar;
        set
        {
            if (Equals(comandoConfigurar, value)) 
                return;

            comandoConfigurar = value;
            OnPropertyChanged();
        }
    }
    
    private ICommand comandoBtnVoltar = null!;
    
    public ICommand ComandoBtnVoltar
    {
        get => comandoBtnVoltar;
        set
        {
            if (Equals(comandoBtnVoltar, value)) 
                return;

            comandoBtnVoltar = value;
            OnPropertyChanged();
        }
    }

    public void UpdateProgressBarValue()
    {
        // If either the capacity or the current quantity is missing, both the bar and
        // nivelAtualDoTanque stay unchanged.
        if (!ModeloAplicacaoControladorFertilMotorEletrico.Parametros.CapacidadeDoTanqueP1.HasValue || !ModeloAplicacaoControladorFertilMotorEletrico.Indicadores.QuantidadeProduto1.HasValue)
        {
            return;
        }
        
        // The quantity-to-capacity ratio is scaled to a percentage and rounded to a whole number,
        // so a quantity equal to the capacity gives 100.
        ProgressBarValue = double.Round(ModeloAplicacaoControladorFertilMotorEletrico.Indicadores.QuantidadeProduto1.Value / ModeloAplicacaoControladorFertilMotorEletrico.Parametros.CapacidadeDoTanqueP1.Value * 100);
        nivelAtualDoTanque = ModeloAplicacaoControladorFertilMotorEletrico.Indicadores.QuantidadeProduto1.Value;
    }
    
    protected override Task OnRunFinishing()
    {
        ModeloAplicacaoControladorFertilMotorEletrico.PropertyChanged -= OnIndicadoresPropertyChanged;
        return CompletedTask;
    }

    protected override Task OnRunStarting(Void input)
    {
        // Paired with the removal in OnRunFinishing; the immediate update fills the bar without
        // waiting for the first Indicadores change.
        ModeloAplicacaoControladorFertilMotorEletrico.PropertyChanged += OnIndicadoresPropertyChanged;
        UpdateProgressBarValue();
        return CompletedTask;
    }

    private async Task TaskBtnVoltar()
    {
        await navigationController.PopAsync(this).WithSync();
    }
    
    private Task TaskAbastecer()
    {
        // Does nothing if the controller has no tank-capacity command or no capacity; the capacity
        // check applies even when a nonzero quantity was entered.
        if (ModeloAplicacaoControladorFertilMotorEletrico.ComandoFertilCapacidadeDoTanque == null|| !ModeloAplicacaoControladorFertilMotorEletrico.Parametros.CapacidadeDoTanqueP1.HasValue)
        {
            return CompletedTask;
        }
        
        // A nonzero entry is sent as is, while 0 falls back to full capacity: with a capacity of
        // 500, Abastecer 0 sends 500 and Abastecer 120 sends 120.
        ModeloAplicacaoControladorFertilMotorEletrico.ComandoFertilCapacidadeDoTanque.QuantidadeProduto = Abastecer != 0 ? Abastecer : ModeloAplicacaoControladorFertilMotorEletrico.Parametros.CapacidadeDoTanqueP1.Value;
        ModeloAplicacaoControladorFertilMotorEletrico.ComandoAlterarCapacidadeDoTanque.Execute(null);
        
        return CompletedTask;
    }

    private void OnIndicadoresPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Ignores other property names, a missing quantity and changes below 0.01: with a recorded
        // level of 50, a new quantity of 50.005 is skipped and 50.02 triggers an update.
        if (e.PropertyName != "Indicadores" || !ModeloAplicacaoControladorFertilMotorEletrico.Indicadores.QuantidadeProduto1.HasValue || Math.Abs(nivelAtualDoTanque - ModeloAplicacaoControladorFertilMotorEletrico.Indicadores.QuantidadeProduto1.Value) < 0.01f)
            return;
        
        UpdateProgressBarValue();
    }
    
    private async Task TaskConfigurar()
    {
        // Passes a single IdentidadeTipoControlador, built from IdentidadeTipoAplicacao.Fertil and
        // 2, as the configuration screen's input.
        await navigationController.PushAsync(apresentacaoConfiguracaoReservatorio, new[] { new IdentidadeTipoControlador(Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados.IdentidadeTipoAplicacao.Fertil, 2) }).WithSync();
    }
}
