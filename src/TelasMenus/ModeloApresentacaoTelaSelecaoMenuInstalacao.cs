/*
 * Drives an installation menu screen. OnRunStarting keeps the first element of the incoming
 * controller-identity array, and each button command later pushes a different configuration screen
 * onto the shared NavigationController, handing that identity on. A new screen is built from its
 * injected factory on every press. Three of these screens take the identity wrapped in a
 * one-element array, and one takes it on its own. ComandoVoltar pops this screen, and every
 * handler relies on OnRunStarting having run first, because each reads the stored identity.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarControladores;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.TelasConfiguracoes;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasMenus;

public class ModeloApresentacaoTelaSelecaoMenuInstalacao
    : PresentationModelBase<IdentidadeTipoControlador[], Void>
{
    private readonly NavigationController navigationController;

    /// <summary>
    /// Each factory's generic arguments fix the input type of the presenter it builds, which is why
    /// the push calls below pass either an array or a single identity.
    /// </summary>
    private readonly Factory<
            PresenterBase<ModeloApresentacaoConfiguracaoSecao, IdentidadeTipoControlador[], Void>>
        fabricaApresentacaoConfiguracaoSecao;

    private readonly Factory<
            PresenterBase<ModeloApresentacaoConfiguracaoCapacidadeDoReservatorio, IdentidadeTipoControlador[], Void>>
        fabricaApresentacaoConfiguracaoDoReservatorio;

    private readonly Factory<
            PresenterBase<ModeloApresentacaoConfiguracaoControlador, IdentidadeTipoControlador,
                Void>>
        fabricaApresentacaoConfiguracaoDoAplicativo;

    private readonly Factory<
            PresenterBase<ModeloApresentacaoTelaSelecaoMenuGps, IdentidadeTipoControlador[],
                Void>>
        fabricaApresentacaoTelaSelecaoMenuInstalacaoGps;

    /// <summary>
    /// Despite the plural name, this holds one identity: element 0 of the run input. Until
    /// OnRunStarting assigns it, it keeps the type's default value, and every button handler
    /// forwards whatever it holds at press time.
    /// </summary>
    private IdentidadeTipoControlador identidadesTiposControlador;

    public ModeloApresentacaoTelaSelecaoMenuInstalacao(NavigationController navigationController,
        Factory<
            PresenterBase<ModeloApresentacaoConfiguracaoSecao, IdentidadeTipoControlador[], Void>>
            fabricaApresentacaoConfiguracaoSecao,
        Factory<
            PresenterBase<ModeloApresentacaoConfiguracaoCapacidadeDoReservatorio, IdentidadeTipoControlador[], Void>>
            fabricaApresentacaoConfiguracaoDoReservatorio,
        Factory<
                PresenterBase<ModeloApresentacaoConfiguracaoControlador, IdentidadeTipoControlador,
                    Void>>
            fabricaApresentacaoConfiguracaoDoAplicativo,
        Factory<
                PresenterBase<ModeloApresentacaoTelaSelecaoMenuGps, IdentidadeTipoControlador[],
                    Void>>
            fabricaApresentacaoTelaSelecaoMenuInstalacaoGps)
    {
        this.navigationController = navigationController;
        this.fabricaApresentacaoConfiguracaoSecao = fabricaApresentacaoConfiguracaoSecao;
        this.fabricaApresentacaoConfiguracaoDoReservatorio = fabricaApresentacaoConfiguracaoDoReservatorio;
        this.fabricaApresentacaoConfiguracaoDoAplicativo = fabricaApresentacaoConfiguracaoDoAplicativo;
        this.fabricaApresentacaoTelaSelecaoMenuInstalacaoGps = fabricaApresentacaoTelaSelecaoMenuInstalacaoGps;
        // All five commands are created once here, with the same Discard synchronization setting
        // and the same trailing true argument. Each one wraps one of the private async handlers
        // below.
        ComandoVoltar = new SynchronizedCommand(Voltar, SynchronizationBehavior.Discard, true);
        BtnSecoes = new SynchronizedCommand(FuncaoBtnSecoes, SynchronizationBehavior.Discard, true);
        BtnTanque = new SynchronizedCommand(FuncaoBtnTanque, SynchronizationBehavior.Discard, true);
        BtnAplicativo = new SynchronizedCommand(FuncaoBtnAplicativo, SynchronizationBehavior.Discard, true);
        BtnGps = new SynchronizedCommand(FuncaoBtnGps, SynchronizationBehavior.Discard, true);
    }
    
    public ICommand ComandoVoltar
    {
        get;
        set
        {
            // The setter skips both the assignment and the change notification when the new
            // command equals the current one, so assigning the same instance again does not raise
            // PropertyChanged.
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand BtnSecoes
    {
        get;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }
    
    public ICommand BtnTanque
    {
        get;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand BtnAplicativo
    {
        get;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }
    
    public ICommand BtnGps
    {
        get;
        set
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// Precondition: input must hold at least one element, or indexing 0 throws
    /// IndexOutOfRangeException. Any further elements are ignored. No asynchronous work happens
    /// here, so an already completed task is returned.
    /// </summary>
    protected override Task OnRunStarting(IdentidadeTipoControlador[] input)
    {
        identidadesTiposControlador = input[0];
        return Task.CompletedTask;
    }
    
    private async Task Voltar()
    {
        // Passes this model to PopAsync so that the pop targets this screen.
        await navigationController.PopAsync(this).WithSync();
    }
    
    private async Task FuncaoBtnGps()
    {
        // A new presenter is created on each press. The collection expression builds a one-element
        // array to match the GPS menu's array input, so a stored identity X is sent as [X].
        await navigationController
            .PushAsync(fabricaApresentacaoTelaSelecaoMenuInstalacaoGps.Create(),[identidadesTiposControlador])
            .WithSync();
    }
    
    private async Task FuncaoBtnSecoes()
    {
        await navigationController
            .PushAsync(fabricaApresentacaoConfiguracaoSecao.Create(),[identidadesTiposControlador])
            .WithSync();
    }
    
    private async Task FuncaoBtnTanque()
    {
        await navigationController
            .PushAsync(fabricaApresentacaoConfiguracaoDoReservatorio.Create(),[identidadesTiposControlador])
            .WithSync();
    }
    
    private async Task FuncaoBtnAplicativo()
    {
        // The identity is passed unwrapped because this factory's presenter takes a single
        // IdentidadeTipoControlador rather than an array.
        await navigationController
            .PushAsync(fabricaApresentacaoConfiguracaoDoAplicativo.Create(),identidadesTiposControlador)
            .WithSync();
    }
    
}
