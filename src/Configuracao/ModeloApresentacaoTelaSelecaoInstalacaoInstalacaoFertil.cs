/*
 * Serves as the installation submenu and routes to six configuration screens: sections, tank,
 * application, GPS, and horizontal and vertical implement offset. The constructor asks each of the
 * six factories for a presenter once and keeps it for every later push, so repeated presses reopen
 * the same instance. When the screen starts running, the controller type identities it receives
 * are stored and passed unchanged as input to every child screen. Each button is bound to a
 * handler that performs one awaited push on the shared navigation controller. The back command
 * pops this screen. Every child presenter takes the identity array as input, so no handler pushes
 * without it.
 */
using System.Windows.Input;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.ConfiguracaoAplicativo;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.TelasConfiguracoes;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao.Instalacao.Instalacao;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao;

public class ModeloApresentacaoTelaSelecaoInstalacaoInstalacaoFertil : PresentationModelBase<IdentidadeTipoControlador[], Void>
{
    private readonly NavigationController navigationController;
    /// <summary>
    /// GPS selection submenu presenter, created once and shared by every press of the GPS button.
    /// </summary>
    private readonly PresenterBase<ModeloApresentacaoTelaSelecaoInstalacaoInstalacaoGpsFertil, IdentidadeTipoControlador[], Void> apresentacaoTelaSelecaoInstalacaoInstalacaoGpsFertil;

    /// <summary>
    /// Section configuration presenter; like every presenter field here, it is assigned only in the
    /// constructor.
    /// </summary>
    private readonly PresenterBase<ModeloApresentacaoConfiguracaoSecao, IdentidadeTipoControlador[], Void> apresentacaoConfiguracaoSecao;

    private readonly PresenterBase<ModeloApresentacaoConfiguracaoDoReservatorio, IdentidadeTipoControlador[], Void> apresentacaoConfiguracaoDoReservatorio;

    private readonly PresenterBase<ModeloApresentacaoConfiguracaoDoAplicativo, IdentidadeTipoControlador[], Void> apresentacaoConfiguracaoDoAplicativo;

    /// <summary>
    /// X and Y offset presenters are separate types, reached through the horizontal and vertical
    /// buttons respectively.
    /// </summary>
    private readonly PresenterBase<ModeloApresentacaoConfiguracaoDeslocamentoImplementoX, IdentidadeTipoControlador[], Void> apresentacaoConfiguracaoDeslocamentoImplementoX;
    private readonly PresenterBase<ModeloApresentacaoConfiguracaoDeslocamentoImplementoY, IdentidadeTipoControlador[], Void> apresentacaoConfiguracaoDeslocamentoImplementoY;
    /// <summary>
    /// Array forwarded to every child screen; it starts as a one-element default placeholder and is
    /// replaced when a run begins.
    /// </summary>
    private IdentidadeTipoControlador[] identidadesTiposControlador;

    public ModeloApresentacaoTelaSelecaoInstalacaoInstalacaoFertil(NavigationController navigationController, InformacaoHeader informacaoHeader,
                                                                   Factory<PresenterBase<ModeloApresentacaoConfiguracaoSecao, IdentidadeTipoControlador[], Void>> fabricaApresentacaoConfiguracaoSecao,
                                                                   Factory<PresenterBase<ModeloApresentacaoConfiguracaoDoReservatorio, IdentidadeTipoControlador[], Void>> fabricaApresentacaoConfiguracaoDoReservatorio,
                                                                   Factory<PresenterBase<ModeloApresentacaoConfiguracaoDoAplicativo, IdentidadeTipoControlador[], Void>> fabricaApresentacaoConfiguracaoDoAplicativo,
                                                                   Factory<PresenterBase<ModeloApresentacaoTelaSelecaoInstalacaoInstalacaoGpsFertil, IdentidadeTipoControlador[], Void>> fabricaApresentacaoTelaSelecaoInstalacaoInstalacaoGpsFertil,
                                                                   Factory<PresenterBase<ModeloApresentacaoConfiguracaoDeslocamentoImplementoX, IdentidadeTipoControlador[], Void>> fabricaApresentacaoConfiguracaoDeslocamentoImplementoX,
                                                                   Factory<PresenterBase<ModeloApresentacaoConfiguracaoDeslocamentoImplementoY, IdentidadeTipoControlador[], Void>> fabricaApresentacaoConfiguracaoDeslocamentoImplementoY)
    {
        InformacaoHeader = informacaoHeader;
        this.navigationController = navigationController;
        // Factories are called in a different order than their parameters are declared; each
        // presenter is stored in the field named for its factory, so the order does not change
        // which screen a button opens.
        apresentacaoTelaSelecaoInstalacaoInstalacaoGpsFertil = fabricaApresentacaoTelaSelecaoInstalacaoInstalacaoGpsFertil.Create();
        apresentacaoConfiguracaoDoReservatorio = fabricaApresentacaoConfiguracaoDoReservatorio.Create();
        apresentacaoConfiguracaoDoAplicativo = fabricaApresentacaoConfiguracaoDoAplicativo.Create();
        apresentacaoConfiguracaoSecao = fabricaApresentacaoConfiguracaoSecao.Create();
        apresentacaoConfiguracaoDeslocamentoImplementoX = fabricaApresentacaoConfiguracaoDeslocamentoImplementoX.Create();
        apresentacaoConfiguracaoDeslocamentoImplementoY = fabricaApresentacaoConfiguracaoDeslocamentoImplementoY.Create();
        // Commands are created after the presenters, so every field a handler uses is already set
        // once construction finishes.
        ComandoVoltar = new SynchronizedCommand(Voltar);
        BtnSecoes = new SynchronizedCommand(FuncaoBtnSecoes);
        BtnTanque = new SynchronizedCommand(FuncaoBtnTanque);
        BtnAplicativo = new SynchronizedCommand(FuncaoBtnAplicativo);
        BtnGps = new SynchronizedCommand(FuncaoBtnGps);
        BtnDeslocamentoHorizontal = new SynchronizedCommand(FuncaoBtnDeslocamentoHorizontal);
        BtnDeslocamentoVertical = new SynchronizedCommand(FuncaoBtnDeslocamentoVertical);
        // Gives pushes made before OnRunStarting a one-element array with a default entry instead
        // of null.
        identidadesTiposControlador = new IdentidadeTipoControlador[1];
    }

    public InformacaoHeader InformacaoHeader { get; }
    public ICommand ComandoVoltar { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public ICommand BtnSecoes { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public ICommand BtnTanque { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public ICommand BtnAplicativo { get; set => this.RaiseAndSetIfChanged(ref field, value); }

    public ICommand BtnGps { get; set => this.RaiseAndSetIfChanged(ref field, value); }

    public ICommand BtnDeslocamentoHorizontal { get; set => this.RaiseAndSetIfChanged(ref field, value); }
    public ICommand BtnDeslocamentoVertical { get; set => this.RaiseAndSetIfChanged(ref field, value); }

    protected override Task OnRunStarting(IdentidadeTipoControlador[] input)
    {
        // Takes the caller's array by reference; if a child screen changes its elements, this
        // screen and any sibling opened afterwards see the change.
        identidadesTiposControlador = input;
        return Task.CompletedTask;
    }

    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    private async Task Voltar()
    {
        // Removes this model from the navigation stack, returning to the screen that pushed it.
        await navigationController.PopAsync(this).WithSync();
    }

    private async Task FuncaoBtnGps()
    {
        // Opens the GPS submenu with the same identities, so it can pass them further down.
        await navigationController.PushAsync(apresentacaoTelaSelecaoInstalacaoInstalacaoGpsFertil, identidadesTiposControlador).WithSync();
    }

    private async Task FuncaoBtnSecoes()
    {
        // Section configuration receives the identities stored at run start, or the placeholder if
        // no run has begun.
        await navigationController.PushAsync(apresentacaoConfiguracaoSecao, identidadesTiposControlador).WithSync();
    }

    private async Task FuncaoBtnTanque()
    {
        // The tank button opens the reservoir configuration screen.
        await navigationController.PushAsync(apresentacaoConfiguracaoDoReservatorio, identidadesTiposControlador).WithSync();
    }

    private async Task FuncaoBtnAplicativo()
    {
        // The application configuration screen gets the same identity array as its siblings.
        await navigationController.PushAsync(apresentacaoConfiguracaoDoAplicativo, identidadesTiposControlador).WithSync();
    }

    private async Task FuncaoBtnDeslocamentoHorizontal()
    {
        // The horizontal button maps to the X offset screen.
        await navigationController.PushAsync(apresentacaoConfiguracaoDeslocamentoImplementoX, identidadesTiposControlador).WithSync();
    }

    private async Task FuncaoBtnDeslocamentoVertical()
    {
        // The vertical button maps to the Y offset screen.
        await navigationController.PushAsync(apresentacaoConfiguracaoDeslocamentoImplementoY, identidadesTiposControlador).WithSync();
    }
}
