/*
 * Minimal presentation model for the hydraulic status screen: it exposes the controller model for
 * binding, and its run hooks finish immediately.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

public class ModeloApresentacaoStatusHidraulico : PresentationModelBase<Solribex.Void, Solribex.Void>
{
    private readonly Bus bus;
    public ModeloApresentacaoStatusHidraulico(Bus bus,
        NavigationController navigationController,
        ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico)
    {
        this.bus = bus;
        ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;
    }

    /// <summary>
    /// A read-only reference fixed at construction, so bindings always see the same controller
    /// model instance.
    /// </summary>
    public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }

    /// <summary>
    /// Nothing is subscribed when a run starts, so finishing has nothing to undo.
    /// </summary>
    protected override Task OnRunFinishing()
    {
        return Task.CompletedTask;
    }

    protected override Task OnRunStarting(Solribex.Void input)
    {
        return Task.CompletedTask;
    }
}
