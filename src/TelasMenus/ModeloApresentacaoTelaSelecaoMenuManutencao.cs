/*
 * Drives a maintenance menu screen for a single controller identity. OnRunStarting stores the
 * identity, casts its Valor to IdentidadeTipoControladorFertil, and turns on the button flag for
 * the Posicional or Hidraulico type. Each motor command checks the stored type again before
 * pushing its configuration screen, while the depth-sensor command pushes its screen
 * unconditionally. Screens are created from injected factories on each press and pushed onto the
 * shared NavigationController, and ComandoVoltar pops this screen.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposControlador;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Utils;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao.Manutencao;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasMenus;

public class ModeloApresentacaoTelaSelecaoMenuManutencao
    : PresentationModelBase<IdentidadeTipoControlador, Void>
{
    private readonly NavigationController navigationController;

    /// <summary>
    /// Both motor factories build the same presenter type with array input. They are kept as
    /// separate injected instances: this one serves the positional case and the next one serves the
    /// hydraulic case.
    /// </summary>
    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoMotor,IdentidadeTipoControlador[],Void>>
        fabricaApresentacaoConfiguracaoMotorPosicional;

    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoMotor,IdentidadeTipoControlador[],Void>>
        fabricaApresentacaoConfiguracaoMotor;

    private readonly Factory<PresenterBase<ModeloApresentacaoConfiguracaoSensorDeProfundidade,IdentidadeTipoControlador,Void>>
        fabricaApresentacaoConfiguracaoSensorDeProfundidadeHidraulico;

    /// <summary>
    /// Initialised to a new instance and replaced by the run input in OnRunStarting. The button
    /// handlers compare and forward whatever it holds at press time.
    /// </summary>
    private IdentidadeTipoControlador identidadTipoControlador =  new IdentidadeTipoControlador();

    public ModeloApresentacaoTelaSelecaoMenuManutencao(
        NavigationController navigationController,
        Factory<PresenterBase<ModeloApresentacaoConfiguracaoMotor,IdentidadeTipoControlador[],Void>>
            fabricaApresentacaoConfiguracaoMotorPosicional,
        Factory<PresenterBase<ModeloApresentacaoConfiguracaoMotor,IdentidadeTipoControlador[],Void>>
            fabricaApresentacaoConfiguracaoMotor,
        Factory<PresenterBase<ModeloApresentacaoConfiguracaoSensorDeProfundidade,IdentidadeTipoControlador,Void>>
            fabricaApresentacaoConfiguracaoSensorDeProfundidadeHidraulico,
        ServicoStatusEletronicaFertil servicoStatusEletronicaFertil)
    {
        // The status service is only stored and exposed through the read-only property; nothing
        // else in this class reads it.
        ServicoStatusEletronicaFertil = servicoStatusEletronicaFertil;
        this.fabricaApresentacaoConfiguracaoMotorPosicional = fabricaApresentacaoConfiguracaoMotorPosicional;
        this.fabricaApresentacaoConfiguracaoMotor = fabricaApresentacaoConfiguracaoMotor;
        this.fabricaApresentacaoConfiguracaoSensorDeProfundidadeHidraulico = fabricaApresentacaoConfiguracaoSensorDeProfundidadeHidraulico;
        this.navigationController = navigationController;
        BtnConfiguracaoMotor = new SynchronizedCommand(FuncaoBtnConfiguracaoMotor, SynchronizationBehavior.Discard, true);
        BtnConfiguracaoMotorPosicional = new SynchronizedCommand(FuncaoBtnConfiguracaoMotorPosicional, SynchronizationBehavior.Discard, true);
        BtnSensorDeProfundidade = new SynchronizedCommand(FuncaoBtnSensorDeProfundidade, SynchronizationBehavior.Discard, true);
        ComandoVoltar = new SynchronizedCommand(Voltar, SynchronizationBehavior.Discard, true);
    }
    
    /// <summary>
    /// Both visibility flags start false and are only ever set to true in OnRunStarting, never
    /// reset. The setter skips PropertyChanged when the value does not change.
    /// </summary>
    public bool ShowBotaoMotorHidraulico
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public bool ShowBotaoMotorPosicional 
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged();
        }
    }

    public ServicoStatusEletronicaFertil ServicoStatusEletronicaFertil { get; }

    public ICommand ComandoVoltar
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

    public ICommand BtnConfiguracaoMotor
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
    
    public ICommand BtnConfiguracaoMotorPosicional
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

    public ICommand BtnSensorDeProfundidade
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
    protected override Task OnRunStarting(IdentidadeTipoControlador input)
    {
        identidadTipoControlador = input;

        // Worked case: a Valor that casts to Posicional sets only ShowBotaoMotorPosicional, and
        // Hidraulico sets only ShowBotaoMotorHidraulico. Any other value matches no case, so both
        // flags stay false and neither motor button is flagged.
        switch ((IdentidadeTipoControladorFertil)input.Valor)
        {
            case IdentidadeTipoControladorFertil.Posicional:
                ShowBotaoMotorPosicional = true;
                break;
            
            case IdentidadeTipoControladorFertil.Hidraulico:
                ShowBotaoMotorHidraulico = true;
                break;
        }
        return Task.CompletedTask;
    }
    
    private async Task FuncaoBtnConfiguracaoMotor()
    {
        // This guard repeats the visibility rule. Pressing this command for a non-hydraulic
        // identity completes without navigating, even if the command is invoked.
        if((IdentidadeTipoControladorFertil)identidadTipoControlador.Valor == IdentidadeTipoControladorFertil.Hidraulico)
            await navigationController.PushAsync(fabricaApresentacaoConfiguracaoMotor.Create(), 
                [identidadTipoControlador]).WithSync();
    }
    
    private async Task FuncaoBtnConfiguracaoMotorPosicional()
    {
        // The same kind of guard for the positional case: any other type makes the press a no-op.
        if ((IdentidadeTipoControladorFertil)identidadTipoControlador.Valor == IdentidadeTipoControladorFertil.Posicional)
            await navigationController.PushAsync(fabricaApresentacaoConfiguracaoMotorPosicional.Create(), 
                [identidadTipoControlador]).WithSync();
    }
    
    private async Task FuncaoBtnSensorDeProfundidade()
    {
        // There is no type check here, so the depth-sensor screen is pushed for every identity. It
        // receives the identity unwrapped because its presenter input is a single value, unlike
        // the motor screens, which get a one-element array.
        await navigationController.PushAsync(
            fabricaApresentacaoConfiguracaoSensorDeProfundidadeHidraulico.Create(), 
            identidadTipoControlador).WithSync();
    }
    
    private async Task Voltar()
    {
        // Passes this model to PopAsync so that the pop targets this screen on the shared
        // navigation controller.
        await navigationController.PopAsync(this).WithSync();
    }
    
}
