/*
 * Presentation model for the hydraulic GPS information view: it only exposes the injected
 * controller application model for binding, and its run start and finish hooks complete
 * immediately without doing anything.
 */
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

public class ModeloApresentacaoInformacoesGpsHidraulico(ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico) : PresentationModelBase<Void, Void>
{
    public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico
    {
        get;
    } =modeloAplicacaoControladorFertilMotorHidraulico;

    protected override Task OnRunFinishing()
        => Task.CompletedTask;

    protected override Task OnRunStarting(Void input)
        => Task.CompletedTask;

  
}
