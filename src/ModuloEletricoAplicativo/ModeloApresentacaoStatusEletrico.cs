/*
 * Presentation model with no input or output that only exposes the electric motor fertilizer
 * controller model it receives; its run start and finish hooks complete at once without doing any
 * work.
 */
using System.Threading.Tasks;

using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;

public class ModeloApresentacaoStatusEletrico : PresentationModelBase<Void, Void>
{
    private readonly Bus bus;

    public ModeloApresentacaoStatusEletrico(Bus bus, ModeloAplicacaoControladorFertilMotorEletrico modeloAplicacaoControladorFertilMotorEletrico)
    {
        this.bus = bus;

        ModeloAplicacaoControladorFertilMotorEletrico = modeloAplicacaoControladorFertilMotorEletrico;
    }

    /// <summary>
    /// Set once in the constructor and never replaced.
    /// </summary>
    public ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico { get; }

    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    protected override Task OnRunStarting(Void input)
    {
        return Task.CompletedTask;
    }
}
