/*
 * Presentation model that takes a controller type identity as input but ignores it, and whose run
 * start and finish complete at once. Its only action is ComandoVoltar, which pops this model from
 * the navigation controller.
 */
using System.Windows.Input;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasMenus;

public class ModeloApresentacaoConfiguracaoSensorDeProfundidade : PresentationModelBase<IdentidadeTipoControlador, Void>
{
    private readonly NavigationController navigationController;

    public ModeloApresentacaoConfiguracaoSensorDeProfundidade(NavigationController navigationController)
    {
        this.navigationController = navigationController;
        ComandoVoltar = new SynchronizedCommand(Voltar, SynchronizationBehavior.Discard, true);
    }

    public ICommand ComandoVoltar { get; }

    protected override Task OnRunStarting(IdentidadeTipoControlador input) => Task.CompletedTask;

    protected override Task OnRunFinishing() => Task.CompletedTask;

    private async Task Voltar() => await navigationController.PopAsync(this).WithSync();
}
