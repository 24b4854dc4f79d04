/*
 * Checks the Fertil start screen and the controller options through the Ambiente harness. It
 * covers which screen is pushed when no application type is set, what the start screen shows once
 * a type is saved, that the configuration screen is not stacked twice, and the dialog message
 * shown for a port other than the electronics one.
 */
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarTrabalho;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.ConfiguracaoAplicativo;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil;

namespace Fertil.Tests;

public class InicioTests
{
    [Fact]
    public void SemTipoDeAplicativoAbreAConfiguracaoEDepoisMostraONome()
    {
        var ambiente = new Ambiente();
        // A fresh environment shows no dialog message. Asking for the strings with no application
        // type pushes the application configuration screen and keeps the app disabled.
        var inicial = ambiente.Tela<ModeloApresentacaoTelaInicialFertil>();
        Assert.Empty(ambiente.Dialogo.Mensagens);

        ambiente.Executar(inicial.ObterStrings);
        var configuracao = ambiente.Tela<ModeloApresentacaoConfiguracaoAplicativoSpreader>();
        Assert.False(inicial.IsAplicativoEnabled);

        // Saving type 2 returns to the start screen, whose name then reads "Fertil Elétrico".
        configuracao.TipoAplicativo = 2;
        ambiente.Pressionar(configuracao.ComandoSalvar);
        Assert.Same(inicial, ambiente.Topo);

        ambiente.Executar(inicial.ObterStrings);
        Assert.Equal("Fertil Elétrico", inicial.NomeDoAplicativo);
        Assert.Equal("Operador", inicial.NomeOperador);
        Assert.Equal("Trator", inicial.NomeVeiculo);
        Assert.True(inicial.IsAplicativoEnabled);

        ambiente.Pressionar(inicial.BtnNavegacao);
        ambiente.Tela<ModeloApresentacaoGerenciamentoTrabalho>();
    }

    [Fact]
    public void OpcoesDoControladorAbremAConfiguracaoUmaSoVez()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(1);
        // Pressing configuration twice must still leave only one selection screen on the
        // navigation stack.
        var opcoes = Assert.Single(ambiente.Composicao.Navegacao.Stack.OfType<ModeloApresentacaoOpcoesControladorFertil>());
        ambiente.Pressionar(opcoes.BtnConfiguracao!);
        ambiente.Pressionar(opcoes.BtnConfiguracao!);
        Assert.Single(ambiente.Composicao.Navegacao.Stack.OfType<ModeloApresentacaoSelecaoTelaConfiguracao>());
    }

    [Fact]
    public void PortaSerialQueNaoEDaEletronicaAvisaPortaFechada()
    {
        var ambiente = new Ambiente();
        var outra = new Ambiente("/dev/ttyOutra");

        Assert.Empty(ambiente.Dialogo.Mensagens);
        Assert.Equal(["Porta Fechada: /dev/ttyOutra"], outra.Dialogo.Mensagens);
    }
}
