/*
 * Backs the system information screen by exposing the shared fixed-rate controller model for the
 * view to bind to. The bus is stored and the navigation controller is accepted but not kept. The
 * run start and finish hooks complete immediately.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoTaxaFixaAplicativo;

public class ModeloApresentacaoInformacaoDoSistemaEletricoTaxaFixa: PresentationModelBase<Void, Void>
{
    private readonly Bus bus;
    public ModeloApresentacaoInformacaoDoSistemaEletricoTaxaFixa(Bus bus, NavigationController navigationController, ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa modeloAplicacaoControladorFertilMotorEletricoTaxaFixa)
    {
        this.bus = bus;
        this.ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa = modeloAplicacaoControladorFertilMotorEletricoTaxaFixa;
    }

    /// <summary>
    /// Controller model whose data the information screen displays.
    /// </summary>
    public ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa { get; }
    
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
