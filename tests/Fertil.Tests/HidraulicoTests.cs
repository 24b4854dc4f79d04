using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposControlador;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;
using Solribex.Maquina.Embarcado.Componentes.Mensagens;

namespace Fertil.Tests;

public class HidraulicoTests
{
    [Fact]
    public void TrabalhoAbreAOperacaoHidraulicaEONavegadorLigaEDesligaAAplicacao()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(1);
        var operacao = ambiente.Tela<ModeloApresentacaoConfiguracaoFertilHidraulico>();
        var modelo = operacao.ModeloAplicacaoControladorFertilMotorHidraulico!;
        Assert.NotNull(modelo.Controlador);

        var navegacao = ambiente.Abrir<ModeloApresentacaoNavegacaoHidraulico>();
        ambiente.Pressionar(navegacao.ComandoAlterarStatus);
        Assert.True(modelo.Controlador!.StatusControlador.Status);
        ambiente.Pressionar(navegacao.ComandoAlterarStatus);
        Assert.False(modelo.Controlador!.StatusControlador.Status);
    }

    [Fact]
    public void CalibracaoPorPesoGiraOMotorEGuardaOPesoPorVolta()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(1);
        var operacao = ambiente.Tela<ModeloApresentacaoConfiguracaoFertilHidraulico>();
        var modelo = operacao.ModeloAplicacaoControladorFertilMotorHidraulico!;
        ambiente.Pressionar(operacao.ComandoNavegarTelaCalibracao);
        ambiente.Pressionar(ambiente.Tela<ModeloApresentacaoTelaSelecaoInstalacaoOperacaoCalibracaoFertil>().BtnCalibracao);
        var teste = ambiente.Tela<ModeloApresentacaoTesteCalibracaoHidraulico>();
        ambiente.Executar(teste.InitializarParametrosAplicativoSpreader);
        ambiente.AguardarAte(() => teste.ParametrosAplicativoSpreader is not null);

        ambiente.Pressionar(teste.ComandoIniciarTesteFertilPeso);
        Assert.True(modelo.TesteEmDesenvolvimentoCalibra);
        ambiente.AguardarAte(() => modelo.Sensores.RpmRealUm == 300);
        ambiente.Pressionar(teste.ComandoPararTesteFertilPeso);
        ambiente.AguardarAte(() => modelo.Sensores.RpmRealUm == 0);
        Assert.False(modelo.TesteEmDesenvolvimentoCalibra);

        foreach (var recusado in new[] { "", "0", "abc" })
        {
            teste.PesoTotalColetado = recusado;
            ambiente.Pressionar(teste.ComandoSalvarNovaCalibracao);
            Assert.Null(modelo.Parametros.CalibracaoProdutoUm);
        }

        teste.PesoTotalColetado = "25";
        ambiente.Pressionar(teste.ComandoSalvarNovaCalibracao);
        Assert.Equal(0.5f, modelo.Parametros.CalibracaoProdutoUm);
        var dispositivo = ambiente.Composicao.Registro.IdentidadeDispositivo;
        var guardado = ambiente.Obter(() => RepositorioDispositivoControlandoFertil.Obter(ambiente.Composicao.Bus, dispositivo, dispositivo,
            IdentidadeTipoControladorFertil.Hidraulico));
        Assert.True(guardado.TryGetValue(out var dispositivoControlando, out _));
        Assert.Equal(0.5f, dispositivoControlando.Parametros.CalibracaoProdutoUm);
    }
}
