/*
 * Backs an operation setup selection screen that is run with an array of controller type
 * identities and returns nothing. OnRunStarting stores the array, and the simulation and doses
 * commands forward it to their hydraulic presenters. The tank and calibrate commands push
 * presenters that take no input. The calibrate command opens
 * ModeloApresentacaoTelaSelecaoInstalacaoOperacaoCalibracaoFertil, which places this screen one
 * level above it in the navigation stack. All four presenters are built once in the constructor
 * and reused, and the back command pops this screen.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;
using Solribex.Maquina.Controladores.Mensagens;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.ConfiguracaoAplicativo;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Validate;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao;

public class ModeloApresentacaoTelaSelecaoInstalacaoOperacaoFertil:
    PresentationModelBase<IdentidadeTipoControlador[], Void>
{
    private readonly NavigationController navigationController;
    /// <summary>
    /// The VelocidadeSimulada and ConfiguracaoDoseTeorica presenters take the identity array as
    /// input, while the other two take Void. This decides which push calls pass
    /// identidadesTiposControlador.
    /// </summary>
    private PresenterBase<ModeloApresentacaoVelocidadeSimuladaHidraulico, IdentidadeTipoControlador[], Void> apresentacaoVelocidadeSimuladaHidraulico;
    private PresenterBase<ModeloApresentacaoOperacaoFertilHidraulico, Void, Void> apresentacaoModeloApresentacaoOperacaoFertilHidraulico;
    private PresenterBase<ModeloApresentacaoTelaSelecaoInstalacaoOperacaoCalibracaoFertil, Void, Void> apresentacaoTelaSelecaoInstalacaoOperacaoCalibracaoFertil;
    private PresenterBase<ModeloApresentacaoConfiguracaoDoseTeoricaHidraulico, IdentidadeTipoControlador[], Void> apresentacaoModeloApresentacaoConfiguracaoDoseTeoricaHidraulico;

    public ModeloApresentacaoTelaSelecaoInstalacaoOperacaoFertil(
        NavigationController navigationController,
        InformacaoHeader informacaoHeader,
        Factory<PresenterBase<ModeloApresentacaoVelocidadeSimuladaHidraulico, IdentidadeTipoControlador[], Void>> fabricaModeloApresentacaoVelocidadeSimuladaHidraulico, 
        Factory<PresenterBase<ModeloApresentacaoOperacaoFertilHidraulico, Void, Void>> fabricaModeloApresentacaoOperacaoFertilHidraulico,
        Factory<PresenterBase<ModeloApresentacaoConfiguracaoDoseTeoricaHidraulico, IdentidadeTipoControlador[], Void>> fabricaModeloApresentacaoConfiguracaoDoseTeoricaHidraulico,
        Factory<PresenterBase<ModeloApresentacaoTelaSelecaoInstalacaoOperacaoCalibracaoFertil, Void, Void>> fabricaApresentacaoTelaSelecaoInstalacaoOperacaoCalibracaoFertil)

    {
        InformacaoHeader = informacaoHeader;
        this.navigationController = navigationController;
        
        BtnTanque = new SynchronizedCommand(FuncaoTanque);
        ComandoVoltar = new SynchronizedCommand(Voltar);
        BtnSimulacao = new SynchronizedCommand(FuncaoBtnSimular);
        BtnCalibrar = new SynchronizedCommand(FuncaoBtnCalibrar);
        BtnDoses = new SynchronizedCommand(FuncaoBtnDoses);

        this.apresentacaoVelocidadeSimuladaHidraulico = fabricaModeloApresentacaoVelocidadeSimuladaHidraulico.Create();
        apresentacaoModeloApresentacaoOperacaoFertilHidraulico = fabricaModeloApresentacaoOperacaoFertilHidraulico.Create();
        apresentacaoTelaSelecaoInstalacaoOperacaoCalibracaoFertil = fabricaApresentacaoTelaSelecaoInstalacaoOperacaoCalibracaoFertil.Create();
        this.apresentacaoModeloApresentacaoConfiguracaoDoseTeoricaHidraulico =
            fabricaModeloApresentacaoConfiguracaoDoseTeoricaHidraulico.Create();
        // Until OnRunStarting replaces it, the array has one element holding the default value of
        // IdentidadeTipoControlador, and that is what a simulation or doses push would forward.
        identidadesTiposControlador = new IdentidadeTipoControlador[1];
    }

    public InformacaoHeader InformacaoHeader { get; }

    public ICommand ComandoVoltar
    {
        get => field;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }
    

    /// <summary>
    /// Notifies only when Equals sees a different command. BtnTanque, BtnCalibrar, BtnSimulacao and
    /// ComandoVoltar follow the same pattern.
    /// </summary>
    public ICommand BtnDoses
    {
        get => field;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand BtnTanque
    {
        get => field;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand BtnCalibrar
    {
        get => field;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand BtnSimulacao
    {
        get => field;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    IdentidadeTipoControlador[] identidadesTiposControlador;

    protected override Task OnRunStarting(IdentidadeTipoControlador[] input)
    {
        // Stores the caller's array reference, not a copy, so both forwarding pushes see any later
        // element changes the caller makes.
        identidadesTiposControlador = input;
        return Task.CompletedTask;
    }

    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    private void FuncaoBtnSimular()
    {
        // Forwards the array stored at run start; if OnRunStarting received null, the simulation
        // presenter gets null.
        navigationController.PushAsync(apresentacaoVelocidadeSimuladaHidraulico, identidadesTiposControlador).WithSync();
    }

    private void FuncaoTanque()
    {
        navigationController.PushAsync(apresentacaoModeloApresentacaoOperacaoFertilHidraulico).WithSync();
    }

    private void FuncaoBtnDoses()
    {
        // Passes the same stored array as FuncaoBtnSimular, so both presenters receive one shared
        // array instance.
        navigationController.PushAsync(apresentacaoModeloApresentacaoConfiguracaoDoseTeoricaHidraulico,
            identidadesTiposControlador).WithSync();
    }

    private async Task Voltar()
    {
        await navigationController.PopAsync(this).WithSync();
    }

    private async Task FuncaoBtnCalibrar()
    {
        // Pushes the nested selection screen with no argument, and that screen then offers its own
        // three test presenters.
        await navigationController.PushAsync(apresentacaoTelaSelecaoInstalacaoOperacaoCalibracaoFertil).WithSync();
    }
}
