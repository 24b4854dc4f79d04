/*
 * Backs the theoretical dose settings screen by exposing the shared fixed-rate controller model so
 * the view can bind to its data. The bus is stored and the navigation controller is accepted but
 * not kept. The run start and finish hooks complete at once.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoTaxaFixaAplicativo;

public class ModeloApresentacaoConfiguracaoDoseTeoricaEletricoTaxaFixa: PresentationModelBase<Void, Void>
{
    #region Construtores

    private readonly Bus bus;

    public ModeloApresentacaoConfiguracaoDoseTeoricaEletricoTaxaFixa(Bus bus, NavigationController navigationController, ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa modeloAplicacaoControladorFertilMotorEletricoTaxaFixa)
    {
        this.bus = bus;

        this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa = modeloAplicacaoControladorFertilMotorEletricoTaxaFixa;
    }
    #endregion

    #region Propriedade

    /// <summary>
    /// Shared controller model that the view reads its dose data from.
    /// </summary>
    public ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa { get; }

    #endregion

    #region Propriedade herdada

    /// <summary>
    /// No work is done when the run finishes or starts.
    /// </summary>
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
