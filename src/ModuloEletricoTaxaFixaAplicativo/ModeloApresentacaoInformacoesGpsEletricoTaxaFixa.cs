/*
 * Exposes the shared fixed-rate controller model to the GPS information view, so the view can bind
 * to it. Its only dependency is that controller, and its run start and finish hooks do nothing.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoTaxaFixaAplicativo;

public class ModeloApresentacaoInformacoesGpsEletricoTaxaFixa: PresentationModelBase<Void, Void>
{
    public ModeloApresentacaoInformacoesGpsEletricoTaxaFixa(ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa modeloAplicacaoControladorFertilMotorEletricoTaxaFixa)
    {
        this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa = modeloAplicacaoControladorFertilMotorEletricoTaxaFixa;
    }

    /// <summary>
    /// Controller model from which the view reads its GPS data.
    /// </summary>
    public ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa { get; }

    #region Overrides

    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }


    protected override Task OnRunStarting(Void input)
    {
        return Task.CompletedTask;
    }
    #endregion
}
