/*
 * Checks that ServicoDispositivoFertil creates the Fertil work-by-application record once, and
 * only after the device session is open. The first call fails before AbrirSessaoDoDispositivo, the
 * next succeeds, and a repeat fails. The record then reads back from the bus with the same work
 * identity.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;

namespace Fertil.Tests;

public class ServicoDispositivoFertilTests
{
    [Fact]
    public async Task CriaOTrabalhoPorAplicacaoUmaSoVez()
    {
        var bus = new Bus();
        var registro = new ServicoRegistro(bus);
        var servico = new ServicoDispositivoFertil(bus);
        // The bus and registry are built directly, with no test environment, and work number 7
        // belongs to the registry's device.
        var trabalho = new IdentidadeTrabalho(registro.IdentidadeDispositivo, 7);

        Assert.False(await servico.CriarTrabalhoPorAplicacao(trabalho));

        registro.AbrirSessaoDoDispositivo();
        Assert.True(await servico.CriarTrabalhoPorAplicacao(trabalho));
        Assert.False(await servico.CriarTrabalhoPorAplicacao(trabalho));

        var consulta = await bus.Send(new ObterTrabalhoPorAplicacao(registro.IdentidadeDispositivo,
            new IdentidadeTrabalhoPorAplicacao(trabalho, IdentidadeTipoAplicacao.Fertil)));
        Assert.True(consulta.TryGetValue(out var trabalhoPorAplicacao, out _));
        Assert.Equal(trabalho, trabalhoPorAplicacao.Identidade.IdentidadeTrabalho);
    }
}
