/*
 * Backs an operation screen for an electric-motor fertilizer controller with one navigation
 * command and three dose shortcut commands, all built once in the constructor as
 * SynchronizedCommand instances. The navigation command pushes the injected product-quantity
 * presenter onto the NavigationController. Each dose command copies one preset from the
 * controller's editable parameters into the current command and then runs the controller's change
 * command. The write must therefore come before the execute. The run start and finish hooks do no
 * work, so the screen holds no subscriptions to release.
 */
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;

using System.Windows.Input;
using Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Maquina.Controladores.Mensagens.Fertil;
using Presentation.View;
using Presentation.View.UseCase;
using static System.Threading.Tasks.Task;

public class ModeloApresentacaoOperacaoEletrico
    : PresentationModelBase<Void, Void>
{    
    /// <summary>
    /// Injected presenter for the product-quantity screen; FuncaoNavegarTelaAbastecimento pushes
    /// this same instance every time it runs.
    /// </summary>
    private readonly PresenterBase<ModeloApresentacaoQuantidadeDeProdutoEletrico, Void, Void> modeloApresentacaoQuantidadeDeProduto;
    
    public ModeloApresentacaoOperacaoEletrico(
        ModeloAplicacaoControladorFertilMotorEletrico modeloAplicacaoControladorFertilMotorEletrico, 
        NavigationController navigationController, 
        PresenterBase<ModeloApresentacaoQuantidadeDeProdutoEletrico, Void, Void> modeloApresentacaoQuantidadeDeProduto)
    {
        ModeloAplicacaoControladorFertilMotorEletrico = modeloAplicacaoControladorFertilMotorEletrico;
        NavigationController = navigationController;
        this.modeloApresentacaoQuantidadeDeProduto = modeloApresentacaoQuantidadeDeProduto;
        // The commands are assigned through their property setters, so each assignment raises
        // PropertyChanged while the object is still being constructed.
        ComandoAbrirAbastecimento = new SynchronizedCommand(FuncaoNavegarTelaAbastecimento, SynchronizationBehavior.Block);
        ComandoDoseUm = new SynchronizedCommand(TaskComandoDoseUm, SynchronizationBehavior.Block);
        ComandoDoseDois = new SynchronizedCommand(TaskComandoDoseDois, SynchronizationBehavior.Block);
        ComandoDoseTres = new SynchronizedCommand(TaskComandoDoseTres, SynchronizationBehavior.Block);
    }
    
    public ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico { get; }
    
    private ICommand comandoAbrirAbastecimento = null!;
    
    public ICommand ComandoAbrirAbastecimento
    {
        get => comandoAbrirAbastecimento;
        set
        {
            // Equals compares the command instances, so reassigning the same command raises no
            // PropertyChanged; the other command setters follow the same rule.
            if (Equals(comandoAbrirAbastecimento, value))
                return;

            comandoAbrirAbastecimento = value;
            OnPropertyChanged();
        }
    }
    
    private ICommand comandoDoseUm = null!;

    public ICommand ComandoDoseUm
    {
        get => comandoDoseUm;
        set
        {
            if (Equals(comandoDoseUm, value))
                return;

            comandoDoseUm = value;
            OnPropertyChanged();
        }
    }
    
    private ICommand comandoDoseDois = null!;

    public ICommand ComandoDoseDois
    {
        get => comandoDoseDois;
        set
        {
            if (Equals(comandoDoseDois, value))
                return;

            comandoDoseDois = value;
            OnPropertyChanged();
        }
    }
    
    private ICommand comandoDoseTres = null!;

    public ICommand ComandoDoseTres
    {
        get => comandoDoseTres;
        set
        {
            if (Equals(comandoDoseTres, value))
                return;

            comandoDoseTres = value;
            OnPropertyChanged();
        }
    }
    
    public NavigationController NavigationController { get; }
    
    public async Task FuncaoNavegarTelaAbastecimento()
    {
        await NavigationController.PushAsync(modeloApresentacaoQuantidadeDeProduto).WithSync();
    }
    
    protected override Task OnRunStarting(Void input)
    {
        return CompletedTask;
    }

    protected override Task OnRunFinishing()
    {
        return CompletedTask;
    }
    
    /// <summary>
    /// All three dose handlers write to DoseProduto1 and differ only in which preset they read
    /// (Dose1, Dose2 or Dose3). The direct cast throws InvalidCastException if ComandoAtual is not
    /// a ComandoFertil.
    /// </summary>
    private Task TaskComandoDoseUm()
    {
        ((ComandoFertil)ModeloAplicacaoControladorFertilMotorEletrico.ComandoAtual).DoseProduto1 = ModeloAplicacaoControladorFertilMotorEletrico.ParametrosEditavel.Dose1.Value;
        // Runs after the dose is stored in ComandoAtual, so anything the change command reads from
        // the current command already holds the chosen preset; it receives null as its parameter.
        ModeloAplicacaoControladorFertilMotorEletrico.ComandoAlterarComando.Execute(null);
        // The work is synchronous, so a completed task is returned to fit the delegate that
        // SynchronizedCommand expects.
        return Task.CompletedTask;
    }
    
    private Task TaskComandoDoseDois()
    {
        ((ComandoFertil)ModeloAplicacaoControladorFertilMotorEletrico.ComandoAtual).DoseProduto1 = ModeloAplicacaoControladorFertilMotorEletrico.ParametrosEditavel.Dose2.Value;
        ModeloAplicacaoControladorFertilMotorEletrico.ComandoAlterarComando.Execute(null);
        return Task.CompletedTask;
    }
    
    private Task TaskComandoDoseTres()
    {
        ((ComandoFertil)ModeloAplicacaoControladorFertilMotorEletrico.ComandoAtual).DoseProduto1 = ModeloAplicacaoControladorFertilMotorEletrico.ParametrosEditavel.Dose3.Value;
        ModeloAplicacaoControladorFertilMotorEletrico.ComandoAlterarComando.Execute(null);
        return Task.CompletedTask;
    }
}
