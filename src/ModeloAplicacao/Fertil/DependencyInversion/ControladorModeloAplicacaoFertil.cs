/*
 * Builds an immutable dependency container from singleton registrations for ServicoComandoFertil
 * and the six fertil controller model subclasses. An iterator yields the registrations, and the
 * sequence is handed to the base builder when the container is constructed.
 */
using Solribex.Infraestrutura.Dependency;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;

namespace Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.DependencyInversion;

public sealed class ControladorModeloAplicacaoFertil : ImmutableContainerBuilder
{
    public ControladorModeloAplicacaoFertil() : base(GetRegistrations())
    {
    }

    private static IEnumerable<ContainerRegistration> GetRegistrations()
    {
        yield return CreateSingleton<ServicoComandoFertil>();
        yield return CreateSingleton<ModeloAplicacaoControladorFertilNenhum>();
        yield return CreateSingleton<ModeloAplicacaoControladorFertilMotorHidraulico>();
        yield return CreateSingleton<ModeloAplicacaoControladorFertilMotorEletrico>();
        yield return CreateSingleton<ModeloAplicacaoControladorFertilMotorEletricoTaxaFixa>();
        yield return CreateSingleton<ModeloAplicacaoControladorFertilMotorHidraulicoTresProdutos>();
        yield return CreateSingleton<ModeloAplicacaoControladorFertilMotorPosicional>();
    }
}
