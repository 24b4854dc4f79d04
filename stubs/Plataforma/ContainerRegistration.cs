// Stand-in for the terminal platform's registration of its own screens that apps push.
using Solribex.Infraestrutura.Dependency;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarGps;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarTrabalho;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.ConfiguracaoAplicativo;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.TelasConfiguracoes;

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao.DependencyInjection;

public sealed class ModeloApresentacaoContainerRegistration : ImmutableContainerBuilder
{
    public ModeloApresentacaoContainerRegistration() : base(GetRegistrations())
    {
    }

    private static IEnumerable<ContainerRegistration> GetRegistrations()
    {
        yield return CreateSingleton<InformacaoHeader>();
        yield return CreateTransient<ModeloApresentacaoGerenciamentoTrabalho>();
        yield return CreateTransient<ModeloApresentacaoSelecaoConfiguracao>();
        yield return CreateTransient<ModeloApresentacaoConfiguracaoAplicativoSpreader>();
        yield return CreateTransient<ModeloApresentacaoSelecaoTelaConfiguracao>();
        yield return CreateTransient<ModeloApresentacaoConfiguracaoSecao>();
        yield return CreateTransient<ModeloApresentacaoConfiguracaoDeslocamentoImplementoX>();
        yield return CreateTransient<ModeloApresentacaoConfiguracaoDeslocamentoImplementoY>();
        yield return CreateTransient<ModeloApresentacaoConfiguracaoDeslocamentoAntenaGps>();
        yield return CreateTransient<ModeloApresentacaoConfiguracoesGps>();
        yield return CreateTransient<ModeloApresentacaoConfiguracaoInformacoesGps>();
    }
}
