/*
 * Starts the fertilizer application by showing its initial screen. The presenter for that screen
 * is built once, through the supplied factory, when this class is constructed. Each call to
 * Iniciar pushes that same presenter instance onto the navigation stack.
 */
using System.Threading;
using System.Threading.Tasks;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo.Aplicativos;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil;

public class AplicativoFertilStartup : AplicativoFertilizacao
{
    readonly NavigationController navigationController;
    readonly PresenterBase<ModeloApresentacaoTelaInicialFertil, Void, Void> apresentacaoTelaInicialFertil;

    public AplicativoFertilStartup(NavigationController navigationController,
        Factory<PresenterBase<ModeloApresentacaoTelaInicialFertil, Void, Void>> fabricaApresentacaoTelaInicialFertil)
    {
        this.navigationController = navigationController;
        apresentacaoTelaInicialFertil = fabricaApresentacaoTelaInicialFertil.Create();
    }

    public Task Iniciar(CancellationToken cancellationToken)
    {
        // The returned task is the navigation push itself, so callers that await Iniciar wait
        // until the push completes.
        return navigationController.PushAsync(apresentacaoTelaInicialFertil);
    }
}
