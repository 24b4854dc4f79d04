/*
 * Serves as a menu screen whose four buttons each open another screen, using the navigation stack
 * shared with the rest of the app. The constructor builds one presenter per submenu through its
 * factory and keeps it for the object's whole life, so each button press pushes that same
 * presenter instance. The array of controller type identities comes in when the run starts and is
 * handed unchanged to the operation, installation and maintenance screens. The report screen takes
 * no input and is pushed without the array. The back command removes this screen from the stack.
 */
using System.Windows.Input;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.ConfiguracaoAplicativo;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao;

public class ModeloApresentacaoTelaSelecaoInstalacaoFertil : PresentationModelBase<IdentidadeTipoControlador[], Void>
{
    private readonly NavigationController navigationController;
    /// <summary>
    /// Built once in the constructor and reused on every press of the operation button; the other
    /// presenter fields follow the same rule.
    /// </summary>
    private readonly PresenterBase<ModeloApresentacaoTelaSelecaoInstalacaoOperacaoFertil, IdentidadeTipoControlador[], Void> apresentacaoTelaSelecaoInstalacaoOperacaoFertil;

    private readonly PresenterBase<ModeloApresentacaoTelaSelecaoInstalacaoInstalacaoFertil, IdentidadeTipoControlador[], Void> apresentacaoTelaSelecaoInstalacaoInstalacaoFertil;

    /// <summary>
    /// Unlike the other three presenters, this one takes Void as input, so it cannot receive the
    /// controller identities and is pushed without them.
    /// </summary>
    private readonly PresenterBase<ModeloApresentacaoTelaSelecaoInstalacaoRelatorioFertil, Void, Void> apresentacaoTelaSelecaoInstalacaoRelatorioFertil;

    private readonly PresenterBase<ModeloApresentacaoTelaSelecaoInstalacaoManutencaoFertil, IdentidadeTipoControlador[], Void> apresentacaoTelaSelecaoInstalacaoManutencaoFertil;
    /// <summary>
    /// Holds the identities shared with the child screens; it is replaced by the run input, so the
    /// children see whatever array this screen was started with.
    /// </summary>
    private IdentidadeTipoControlador[] identidadesTiposControlador;

    public ModeloApresentacaoTelaSelecaoInstalacaoFertil(NavigationController navigationController, InformacaoHeader informacaoHeader,
                                                         Factory<PresenterBase<ModeloApresentacaoTelaSelecaoInstalacaoOperacaoFertil, IdentidadeTipoControlador[], Void>> fabricaApresentacaoTelaSelecaoInstalacaoOperacaoFertil,
                                                         Factory<PresenterBase<ModeloApresentacaoTelaSelecaoInstalacaoInstalacaoFertil, IdentidadeTipoControlador[], Void>> fabricaApresentacaoTelaSelecaoInstalacaoInstalacaoFertil,
                                                         Factory<PresenterBase<ModeloApresentacaoTelaSelecaoInstalacaoManutencaoFertil, IdentidadeTipoControlador[], Void>> fabricaApresentacaoTelaSelecaoInstalacaoManutencaoFertil,
                                                         Factory<PresenterBase<ModeloApresentacaoTelaSelecaoInstalacaoRelatorioFertil, Void, Void>> fabricaApresentacaoTelaSelecaoInstalacaoRelatorioFertil)
    {
        InformacaoHeader = informacaoHeader;
        this.navigationController = navigationController;
        // Each button is bound to one private async handler, and each handler does a single
        // awaited push or pop.
        ComandoVoltar = new SynchronizedCommand(Voltar);
        BtnOperacao = new SynchronizedCommand(FuncaoBtnOperacao);
        BtnInstalacao = new SynchronizedCommand(FuncaoBtnInstalacao);
        BtnManutencao = new SynchronizedCommand(FuncaoBtnManutencao);
        BtnRelatorio = new SynchronizedCommand(FuncaoBtnRelatorio);
        // Each factory is called exactly once, so every later navigation to a submenu reuses the
        // same presenter object.
        apresentacaoTelaSelecaoInstalacaoOperacaoFertil = fabricaApresentacaoTelaSelecaoInstalacaoOperacaoFertil.Create();
        apresentacaoTelaSelecaoInstalacaoInstalacaoFertil = fabricaApresentacaoTelaSelecaoInstalacaoInstalacaoFertil.Create();
        apresentacaoTelaSelecaoInstalacaoRelatorioFertil = fabricaApresentacaoTelaSelecaoInstalacaoRelatorioFertil.Create();
        apresentacaoTelaSelecaoInstalacaoManutencaoFertil = fabricaApresentacaoTelaSelecaoInstalacaoManutencaoFertil.Create();
        // Placeholder array with one default element, so a push made before OnRunStarting sends a
        // non-empty array rather than null.
        identidadesTiposControlador = new IdentidadeTipoControlador[1];
    }

    public InformacaoHeader InformacaoHeader { get; }
    public ICommand ComandoVoltar { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public ICommand BtnOperacao { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public ICommand BtnInstalacao { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public ICommand BtnManutencao { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public ICommand BtnRelatorio { get; set => this.RaiseAndSetIfChanged(ref field, value); }

    protected override Task OnRunStarting(IdentidadeTipoControlador[] input)
    {
        // Stores the caller's array reference without copying it, so the child screens pushed
        // later share the same array object.
        identidadesTiposControlador = input;
        return Task.CompletedTask;
    }

    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    private async Task Voltar()
    {
        // Passes this model to PopAsync so the navigation controller removes this screen,
        // returning to whatever pushed it.
        await navigationController.PopAsync(this).WithSync();
    }

    private async Task FuncaoBtnOperacao()
    {
        // Forwards the stored identities as the input of the operation screen's run.
        await navigationController.PushAsync(apresentacaoTelaSelecaoInstalacaoOperacaoFertil, identidadesTiposControlador).WithSync();
    }

    private async Task FuncaoBtnInstalacao()
    {
        await navigationController.PushAsync(apresentacaoTelaSelecaoInstalacaoInstalacaoFertil, identidadesTiposControlador).WithSync();
    }

    private async Task FuncaoBtnManutencao()
    {
        await navigationController.PushAsync(apresentacaoTelaSelecaoInstalacaoManutencaoFertil, identidadesTiposControlador).WithSync();
    }

    private async Task FuncaoBtnRelatorio()
    {
        // Pushed with no second argument because this presenter's input type is Void.
        await navigationController.PushAsync(apresentacaoTelaSelecaoInstalacaoRelatorioFertil).WithSync();
    }
}
