/*
 * Presentation model for a screen that shows a header and three bindable commands, all of which
 * run Voltar to pop this model off the navigation stack. Starting and finishing a run do nothing,
 * so the only state is the header and the commands set in the constructor.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.ConfiguracaoAplicativo;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao;

public class ModeloApresentacaoTelaSelecaoInstalacaoRelatorioFertil : PresentationModelBase<Void, Void>
{
    private readonly NavigationController navigationController;

    private ICommand _comandoVoltar;
    private ICommand _btnDados;
    private ICommand _btnmapa;

    public ModeloApresentacaoTelaSelecaoInstalacaoRelatorioFertil(NavigationController navigationController, InformacaoHeader informacaoHeader)
    {
        InformacaoHeader = informacaoHeader;
        this.navigationController = navigationController;
        ComandoVoltar = new SynchronizedCommand(Voltar);
        BtnDados = new SynchronizedCommand(Voltar);
        BtnMapa = new SynchronizedCommand(Voltar);
    }

    public InformacaoHeader InformacaoHeader { get; }

    public ICommand ComandoVoltar
    {
        get => _comandoVoltar;
        set
        {
            // The equality check skips the change notification when the same command is assigned
            // again, so bound views refresh only on a real swap.
            if (Equals(_comandoVoltar, value)) return;
            _comandoVoltar = value;
            OnPropertyChanged();
        }
    }

    public ICommand BtnDados
    {
        get => _btnDados;
        set
        {
            if (Equals(_btnDados, value)) return;
            _btnDados = value;
            OnPropertyChanged();
        }
    }

    public ICommand BtnMapa
    {
        get => _btnmapa;
        set
        {
            if (Equals(_btnmapa, value)) return;
            _btnmapa = value;
            OnPropertyChanged();
        }
    }
    
    protected override Task OnRunStarting(Void input) => Task.CompletedTask;
    
    protected override Task OnRunFinishing() => Task.CompletedTask;

    private async Task Voltar()
    {
        // Passes this model to PopAsync and awaits the result, so the command finishes only after
        // the pop completes.
        await navigationController.PopAsync(this).WithSync();
    }
}
