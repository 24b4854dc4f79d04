using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposControlador;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Mathematics.Model.Dimensions.Speed;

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

    [Fact]
    public void AplicacaoGiraNaRotacaoDaDoseGastaOTanqueEAvisaNivelBaixo()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(1);
        var modelo = ambiente.Tela<ModeloApresentacaoConfiguracaoFertilHidraulico>().ModeloAplicacaoControladorFertilMotorHidraulico!;
        modelo.ParametrosEditavel.CalibracaoProdutoUm = 5;
        modelo.ParametrosEditavel.Dose1 = 6000;
        modelo.ParametrosEditavel.CapacidadeDoTanqueP1 = 10;
        modelo.ParametrosEditavel.NivelDoAlarme = 50;
        ambiente.Pressionar(modelo.ComandoAlteraParametroFertil);

        var quantidade = ambiente.Abrir<ModeloApresentacaoQuantidadeDeProdutoHidraulico>();
        quantidade.Abastecer = -1;
        ambiente.Pressionar(quantidade.ComandoAbastecer);
        Assert.Equal(10f, modelo.Indicadores.QuantidadeProduto1);
        ambiente.Pressionar(quantidade.ComandoBtnVoltar);

        ambiente.Obter(() => ambiente.Composicao.Bus.Send(new ComandoFertilVelocidadeSimulada(modelo.Identidade.IdentidadeDispositivo, modelo.Identidade,
            new KilometrePerHour(18), 6000, 0, 0)));
        modelo.StatusSimulado = true;
        var navegacao = ambiente.Abrir<ModeloApresentacaoNavegacaoHidraulico>();
        ambiente.Pressionar(navegacao.ComandoAlterarStatus);

        ambiente.AguardarAte(() => Math.Abs(modelo.Sensores.RpmRealUm - 108f) < 0.01f);
        ambiente.AguardarAte(() => modelo.ListaApontamentoAlarmes.Count == 1);
        Assert.True(modelo.Indicadores.QuantidadeProduto1 <= 5f);
        Assert.Equal("NivelBaixoDoTanque", modelo.ListaApontamentoAlarmes[0].Identidade.IdentidadeAlarme.Nome);

        ambiente.Pressionar(modelo.ComandoAlterarStatusSecao, 0);
        ambiente.AguardarAte(() => modelo.Sensores.RpmRealUm == 0);
        ambiente.Pressionar(modelo.ComandoAlterarStatusSecao, true);
        ambiente.AguardarAte(() => Math.Abs(modelo.Sensores.RpmRealUm - 108f) < 0.01f);

        ambiente.Pressionar(navegacao.ComandoAlterarStatus);
        ambiente.AguardarAte(() => modelo.Sensores.RpmRealUm == 0);
        Assert.Single(modelo.ListaApontamentoAlarmes);
    }

    [Fact]
    public void TestesDeRpmEDeVolumeGiramOMotorPeloTempoOuPelasVoltas()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(1);
        var operacao = ambiente.Tela<ModeloApresentacaoConfiguracaoFertilHidraulico>();
        var modelo = operacao.ModeloAplicacaoControladorFertilMotorHidraulico!;
        modelo.ParametrosEditavel.CalibracaoProdutoUm = 0.5f;
        ambiente.Pressionar(modelo.ComandoAlteraParametroFertil);
        ambiente.Pressionar(operacao.ComandoNavegarTelaCalibracao);
        var menu = ambiente.Tela<ModeloApresentacaoTelaSelecaoInstalacaoOperacaoCalibracaoFertil>();

        ambiente.Pressionar(menu.BtnRpm);
        var rpm = ambiente.Tela<ModeloApresentacaoTesteRPMMaximoHidraulico>();
        ambiente.Pressionar(rpm.ComandoIniciarTesteFertilTestRpm);
        Assert.True(modelo.TesteEmDesenvolvimentoRpm);
        ambiente.AguardarAte(() => modelo.Sensores.RpmRealUm == 1000);
        ambiente.Pressionar(rpm.ComandoPararTesteFertilTestRpm);
        ambiente.AguardarAte(() => modelo.Sensores.RpmRealUm == 0);
        Assert.False(modelo.TesteEmDesenvolvimentoRpm);
        ambiente.Pressionar(rpm.ComandoVoltar);

        ambiente.Pressionar(menu.BtnVolume);
        var volume = ambiente.Tela<ModeloApresentacaoTesteVolumeHidraulico>();
        ambiente.Executar(volume.InitializarParametrosAplicativoSpreader);
        ambiente.AguardarAte(() => volume.ParametrosAplicativoSpreader is not null);
        volume.PesoColetado = 5;
        modelo.ComandoFertilCapacidadeDoTanque.QuantidadeProduto = 100;
        ambiente.Pressionar(modelo.ComandoAlterarCapacidadeDoTanque);
        ambiente.Pressionar(volume.ComandoIniciarTesteFertilPeso);
        ambiente.AguardarAte(() => modelo.Sensores.RpmRealUm == 300);
        ambiente.AguardarAte(() => modelo.Sensores.RpmRealUm == 0);
        Assert.InRange(modelo.Indicadores.QuantidadeProduto1!.Value, 94.9f, 95.1f);
    }
}
