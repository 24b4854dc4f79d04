/*
 * Backs the operation screen of the fixed-rate electric fertilizer module with four commands. One
 * command navigates to the fixed-rate product-quantity page. The other three each copy one
 * editable preset dose into the controller's current command and then run the controller's
 * change-command action. All work is delegated to the injected controller and navigation
 * controller, and run start and finish do nothing.
 */
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoTaxaFixaAplicativo;

using System;

using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Controladores.ModeloAplicacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Void = Solribex.Void;

public class ModeloApresentacaoOperacaoFertilEletricoTaxaFixa : PresentationModelBase<Void, Void>
{
  private readonly PresenterBase<ModeloApresentacaoQuantidadeDeProdutoEletricoTaxaFixa, Void, Void> modeloApresentacaoQuantidadeDeProdutoTaxaFixa;

  public ModeloApresentacaoOperacaoFertilEletricoTaxaFixa(NavigationController navigationController, PresenterBase<ModeloApresentacaoQuantidadeDeProdutoEletricoTaxaFixa, Void, Void> modeloApresentacaoQuantidadeDeProdutoTaxaFixa, ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa modeloAplicacaoControladorFertilMotorEletricoTaxaFixa)
  {
    this.NavigationController = navigationController;
    this.modeloApresentacaoQuantidadeDeProdutoTaxaFixa = modeloApresentacaoQuantidadeDeProdutoTaxaFixa;
    this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa = modeloAplicacaoControladorFertilMotorEletricoTaxaFixa;
    // Each command wraps a Task-returning method in a SynchronizedCommand using the Exclusive
    // behaviour. The public setters below can still replace a command, raising PropertyChanged
    // unless the new value equals the current one.
    this.ComandoAbrirAbastecimento = new SynchronizedCommand(this.FuncaoNavegarTelaAbastecimento, SynchronizationBehavior.Exclusive, true);
    this.ComandoDoseUm = new SynchronizedCommand(this.TaskComandoDoseUm, SynchronizationBehavior.Exclusive, true);
    this.ComandoDoseDois = new SynchronizedCommand(this.TaskComandoDoseDois, SynchronizationBehavior.Exclusive, true);
    this.ComandoDoseTres = new SynchronizedCommand(this.TaskComandoDoseTres, SynchronizationBehavior.Exclusive, true);
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ICommand comandoAbrirAbastecimento;
  public ICommand ComandoAbrirAbastecimento
  {
    get => comandoAbrirAbastecimento;
    set
    {
      if (Equals(comandoAbrirAbastecimento, value))
        return;
      comandoAbrirAbastecimento = value;
      OnPropertyChanged("ComandoAbrirAbastecimento");
    }
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ICommand comandoDoseUm;
  public ICommand ComandoDoseUm
  {
    get => comandoDoseUm;
    set
    {
      if (Equals(comandoDoseUm, value))
        return;
      comandoDoseUm = value;
      OnPropertyChanged("ComandoDoseUm");
    }
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ICommand comandoDoseDois;
  public ICommand ComandoDoseDois
  {
    get => comandoDoseDois;
    set
    {
      if (Equals(comandoDoseDois, value))
        return;
      comandoDoseDois = value;
      OnPropertyChanged("ComandoDoseDois");
    }
  }

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ICommand comandoDoseTres;
  public ICommand ComandoDoseTres
  {
    get => comandoDoseTres;
    set
    {
      if (Equals(comandoDoseTres, value))
        return;
      comandoDoseTres = value;
      OnPropertyChanged("ComandoDoseTres");
    }
  }

  public NavigationController NavigationController { get; }

  public ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa { get; }

  protected override Task OnRunFinishing() => Task.CompletedTask;

  protected override Task OnRunStarting(Void input) => Task.CompletedTask;

  /// <summary>
  /// Copies the first editable preset into DoseProduto1 of the current command, then executes
  /// ComandoAlterarComando. The assignment comes first so the executed change sees the new dose.
  /// The cast throws InvalidCastException if ComandoAtual is not a ComandoFertil.
  /// </summary>
  private Task TaskComandoDoseUm()
  {
    ((ComandoFertil) this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ComandoAtual).DoseProduto1 = this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ParametrosEditavel.Dose1.Value;
    this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ComandoAlterarComando.Execute(null);
    // All the work finishes synchronously, so an already completed task is returned.
    return Task.CompletedTask;
  }

  /// <summary>
  /// Follows the same steps as TaskComandoDoseUm, writing ParametrosEditavel.Dose2 into
  /// DoseProduto1 before executing the change command.
  /// </summary>
  private Task TaskComandoDoseDois()
  {
    ((ComandoFertil) this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ComandoAtual).DoseProduto1 = this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ParametrosEditavel.Dose2.Value;
    this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ComandoAlterarComando.Execute(null);
    return Task.CompletedTask;
  }

  /// <summary>
  /// Follows the same steps as TaskComandoDoseUm, writing ParametrosEditavel.Dose3 into
  /// DoseProduto1 before executing the change command.
  /// </summary>
  private Task TaskComandoDoseTres()
  {
    ((ComandoFertil) this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ComandoAtual).DoseProduto1 = this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ParametrosEditavel.Dose3.Value;
    this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa.ComandoAlterarComando.Execute(null);
    return Task.CompletedTask;
  }

  /// <summary>
  /// Pushes the fixed-rate product-quantity page with the injected presenter and awaits the push
  /// through WithSync. ComandoAbrirAbastecimento wraps this method.
  /// </summary>
  private async Task FuncaoNavegarTelaAbastecimento()
  {
    await Solribex.TaskExtensions.WithSync<Void>(this.NavigationController.PushAsync<ModeloApresentacaoQuantidadeDeProdutoEletricoTaxaFixa>(this.modeloApresentacaoQuantidadeDeProdutoTaxaFixa));
  }
}
