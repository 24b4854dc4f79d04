/*
 * Backs a test selection screen that takes no input and returns nothing. The constructor builds
 * three hydraulic test presenters from their factories:
 * ModeloApresentacaoTesteCalibracaoHidraulico, ModeloApresentacaoTesteRPMMaximoHidraulico and
 * ModeloApresentacaoTesteVolumeHidraulico. It then wires one command to push each of them with no
 * argument. Run start and run finish do no work, and the back command pops this screen from the
 * navigation stack.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao.Manutencao;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.ConfiguracaoAplicativo;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Validate;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao;

public class ModeloApresentacaoTelaSelecaoInstalacaoOperacaoCalibracaoFertil:
    PresentationModelBase<Void, Void>
{
    private readonly NavigationController navigationController;

    /// <summary>
    /// Each presenter field is assigned once in the constructor and reused on every push, so
    /// opening the same test again shows the same instance.
    /// </summary>
    private PresenterBase<ModeloApresentacaoTesteCalibracaoHidraulico, Void, Void>
        apresentacaoTesteCalibracaoHidraulico;

    private PresenterBase<ModeloApresentacaoTesteRPMMaximoHidraulico, Void, Void>
        apresentacaoTesteRPMMaximoHidraulico;

    private PresenterBase<ModeloApresentacaoTesteVolumeHidraulico, Void,
            Void>
        apresentacaoTesteVolumeHidraulico;

    public ModeloApresentacaoTelaSelecaoInstalacaoOperacaoCalibracaoFertil(
        Factory<PresenterBase<ModeloApresentacaoTesteCalibracaoHidraulico, Void,
            Void>> fabricaModeloApresentacaoTesteCalibracaoHidraulico,
        Factory<PresenterBase<ModeloApresentacaoTesteRPMMaximoHidraulico, Void,
            Void>> fabricaModeloApresentacaoTesteRPMMaximoHidraulico,
        Factory<PresenterBase<ModeloApresentacaoTesteVolumeHidraulico, Void, Void>>
            fabricaModeloApresentacaoTesteVolumeHidraulico, NavigationController navigationController,
        InformacaoHeader informacaoHeader)
    {
        // All three presenters are created eagerly here, before any button is pressed, so each
        // factory's Create runs once for each instance of this screen model.
        apresentacaoTesteCalibracaoHidraulico = fabricaModeloApresentacaoTesteCalibracaoHidraulico.Create();
        apresentacaoTesteRPMMaximoHidraulico = fabricaModeloApresentacaoTesteRPMMaximoHidraulico.Create();
        apresentacaoTesteVolumeHidraulico = fabricaModeloApresentacaoTesteVolumeHidraulico.Create();
        InformacaoHeader = informacaoHeader;
        this.navigationController = navigationController;

        BtnRpm = new SynchronizedCommand(FuncaoRpm);
        BtnVolume = new SynchronizedCommand(FuncaoVolume);
        BtnCalibracao = new SynchronizedCommand(FuncaoCalibracao);

        ComandoVoltar = new SynchronizedCommand(Voltar);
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
    /// Notifies only when Equals sees a different command, as the other command properties do.
    /// </summary>
    public ICommand BtnRpm
    {
        get => field;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand BtnCalibracao
    {
        get => field;
        set
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ICommand BtnVolume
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
    /// The input is Void, so there is no per-run state to capture; the presenters and commands set
    /// up in the constructor are all this screen uses.
    /// </summary>
    protected override Task OnRunStarting(Void input)
    {
        return Task.CompletedTask;
    }

    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Pushes apresentacaoTesteRPMMaximoHidraulico with no argument, which matches its Void input
    /// type. FuncaoVolume and FuncaoCalibracao do the same for their own presenters.
    /// </summary>
    private void FuncaoRpm()
    {
        navigationController.PushAsync(apresentacaoTesteRPMMaximoHidraulico).WithSync();
    }

    private void FuncaoVolume()
    {
        navigationController.PushAsync(apresentacaoTesteVolumeHidraulico).WithSync();
    }

    private void FuncaoCalibracao()
    {
        navigationController.PushAsync(apresentacaoTesteCalibracaoHidraulico).WithSync();
    }

    private async Task Voltar()
    {
        await navigationController.PopAsync(this).WithSync();
    }
}
