/*
 * Backs a menu screen whose four buttons each open a hydraulic screen: the RPM test, the volume
 * test, the calibration test or the dose table. A fifth button closes the menu. Each button is a
 * command that asks its injected factory for a presenter and pushes it onto the shared navigation
 * controller. Closing pops this screen from the same controller. When the screen starts,
 * OnRunStarting keeps the controller-type identity it was given.
 */
using System.Threading.Tasks;
using System.Windows.Input;

using Solribex.Framework.Aplicacao;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasMenus;

/// <summary>
/// Este modelo de apresentação realiza apresentação da página inicial, onde o operador seleciona uma das
/// operações disponíveis no sistema: Volume Hidraulico, RPM Máximo, Tabela Calibração e Calibração
/// </summary>
public class ModeloApresentacaoTelaSelecaoMenuOperacaoCalibracao
    : PresentationModelBase<IdentidadeTipoControlador, Void>
{
    /// <summary>
    /// Create is called again on every button press, so each push receives whatever that call
    /// returns rather than a presenter kept from an earlier press.
    /// </summary>
    private readonly Factory<PresenterBase<ModeloApresentacaoTabelaDeDosesHidraulico, Void, Void>> fabricaModeloApresentacaoTabelaCalibracao;
    private readonly Factory<PresenterBase<ModeloApresentacaoTesteCalibracaoHidraulico, Void, Void>> fabricaModeloApresentacaoTesteCalibracao;
    private readonly Factory<PresenterBase<ModeloApresentacaoTesteRPMMaximoHidraulico, Void, Void>> fabricaModeloApresentacaoTesteRpmMaximo;
    private readonly Factory<PresenterBase<ModeloApresentacaoTesteVolumeHidraulico, Void, Void>> fabricaModeloApresentacaoTesteVolumeHidraulico;
    /// <summary>
    /// The same navigation stack receives the pushed test screens and the pop of this screen, so
    /// this menu sits beneath the screens it opens.
    /// </summary>
    private readonly NavigationController navigationController;
    private ICommand _comandoVoltar;
    private ICommand _BtnRpm;
    private ICommand _BtnCalibracao;
    private ICommand _BtnTabela;
    private ICommand _BtnVolume;
    /// <summary>
    /// Holds a default-constructed identity until OnRunStarting replaces it with the run input, so
    /// the field is not null before the screen starts.
    /// </summary>
    private IdentidadeTipoControlador identidadeTipoControlador = new IdentidadeTipoControlador();

    public ModeloApresentacaoTelaSelecaoMenuOperacaoCalibracao
    (
        Factory<PresenterBase<ModeloApresentacaoTesteCalibracaoHidraulico, Void, Void>>
            fabricaModeloApresentacaoTesteCalibracao,
        Factory<PresenterBase<ModeloApresentacaoTesteRPMMaximoHidraulico, Void, Void>>
            fabricaModeloApresentacaoTesteRpmMaximo,
        Factory<PresenterBase<ModeloApresentacaoTabelaDeDosesHidraulico, Void, Void>>
            fabricaModeloApresentacaoTabelaCalibracao,
        Factory<PresenterBase<ModeloApresentacaoTesteVolumeHidraulico, Void, Void>>
            fabricaModeloApresentacaoTesteVolumeHidraulico,
        NavigationController navigationController
    )
    {
        this.fabricaModeloApresentacaoTesteCalibracao = fabricaModeloApresentacaoTesteCalibracao;
        this.fabricaModeloApresentacaoTesteRpmMaximo = fabricaModeloApresentacaoTesteRpmMaximo;
        this.fabricaModeloApresentacaoTabelaCalibracao = fabricaModeloApresentacaoTabelaCalibracao;
        this.fabricaModeloApresentacaoTesteVolumeHidraulico = fabricaModeloApresentacaoTesteVolumeHidraulico;
        this.navigationController = navigationController;

        // The commands are assigned through their property setters rather than the backing fields.
        // Because those fields start null, each assignment differs from the old value and raises a
        // property-changed notification.
        BtnRpm = new SynchronizedCommand(FuncaoRpm);
        BtnVolume = new SynchronizedCommand(FuncaoVolume);
        BtnCalibracao = new SynchronizedCommand(FuncaoCalibracao);
        BtnTabela = new SynchronizedCommand(FuncaoTabela);
        ComandoVoltar = new SynchronizedCommand(Voltar);
    }

    public ICommand ComandoVoltar
    {
        get => _comandoVoltar;
        // If the same command is set again (by Equals), the setter returns before assigning, so no
        // notification fires; this pattern repeats for the four button properties below.
        set { if (Equals(_comandoVoltar, value)) { return; } _comandoVoltar = value; OnPropertyChanged(); }
    }

    public ICommand BtnRpm
    {
        get => _BtnRpm;
        set { if (Equals(_BtnRpm, value)) { return; } _BtnRpm = value; OnPropertyChanged(); }
    }

    public ICommand BtnCalibracao
    {
        get => _BtnCalibracao;
        set { if (Equals(_BtnCalibracao, value)) { return; } _BtnCalibracao = value; OnPropertyChanged(); }
    }

    public ICommand BtnTabela
    {
        get => _BtnTabela;
        set { if (Equals(_BtnTabela, value)) { return; } _BtnTabela = value; OnPropertyChanged(); }
    }

    public ICommand BtnVolume
    {
        get => _BtnVolume;
        set { if (Equals(_BtnVolume, value)) { return; } _BtnVolume = value; OnPropertyChanged(); }
    }

    /// <summary>
    /// Completes synchronously with no queries; the only work is replacing the default identity
    /// with the run input.
    /// </summary>
    protected override Task OnRunStarting(IdentidadeTipoControlador input)
    {
        identidadeTipoControlador = input;
        return Task.CompletedTask;
    }

    /// <summary>
    /// The target presenters take Void as input, so PushAsync is called without an argument; the
    /// volume, calibration and dose-table handlers below follow the same shape.
    /// </summary>
    private void FuncaoRpm() => navigationController.PushAsync(fabricaModeloApresentacaoTesteRpmMaximo.Create()).WithSync();

    private void FuncaoVolume() => navigationController.PushAsync(fabricaModeloApresentacaoTesteVolumeHidraulico.Create()).WithSync();

    private void FuncaoCalibracao() => navigationController.PushAsync(fabricaModeloApresentacaoTesteCalibracao.Create()).WithSync();

    private void FuncaoTabela() => navigationController.PushAsync(fabricaModeloApresentacaoTabelaCalibracao.Create()).WithSync();

    /// <summary>
    /// The pop is awaited, so the command's task finishes only after navigation does; the returned
    /// value is discarded.
    /// </summary>
    private async Task Voltar()
    {
        _ = await navigationController.PopAsync(this).WithSync();
    }
}
