/*
 * Exercises the electric Fertil application after a job has been started with application type 2.
 * The tests reach the electric controller model through the operation screen, open other screens
 * directly with Ambiente.Abrir, and check the effect of their commands on that shared model. They
 * cover status toggling, dose switching, saving the section count, tank filling, alarm paging, the
 * calibration and RPM tests, and variable-rate maps read from shapefiles.
 */
using System.Globalization;
using NetTopologySuite.Features;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using Solribex.Mathematics.Model.GeoMapping;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao.Instalacao.Instalacao;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Utils;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo;

namespace Fertil.Tests;

public class EletricoTests
{
    /// <summary>
    /// Checks that the job opens the electric operation screen with a controller of type 2, that
    /// the status command toggles, and that the dose buttons choose the matching dose.
    /// </summary>
    [Fact]
    public void TrabalhoAbreAOperacaoEletricaEAsDosesTrocamOComandoAtual()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(2);
        var operacao = ambiente.Tela<ModeloApresentacaoSeletorFertilEletricoMapas>();
        var modelo = operacao.ModeloAplicacaoControladorFertilMotorEletrico;
        Assert.NotNull(modelo.Controlador);
        Assert.Equal(2, modelo.IdentidadeTipoControlador.Valor);

        var navegacao = ambiente.Abrir<ModeloApresentacaoNavegacaoEletrico>();
        ambiente.Pressionar(navegacao.ComandoAlterarStatus);
        Assert.True(modelo.Controlador!.StatusControlador.Status);
        ambiente.Pressionar(navegacao.ComandoAlterarStatus);
        Assert.False(modelo.Controlador!.StatusControlador.Status);
        ambiente.Executar(() => ambiente.Composicao.Navegacao.PopAsync(navegacao));

        (modelo.ParametrosEditavel.Dose1, modelo.ParametrosEditavel.Dose2, modelo.ParametrosEditavel.Dose3) = (100, 200, 300);
        var doses = ambiente.Abrir<ModeloApresentacaoOperacaoEletrico>();
        // The command is cast once, before any button is pressed. Each later assertion therefore
        // needs that same instance to be updated in place.
        var comando = (ComandoFertil)modelo.ComandoAtual;
        // With doses set to 100, 200 and 300, buttons two, three and one must set DoseProduto1 to
        // 200, 300 and 100 in that order.
        ambiente.Pressionar(doses.ComandoDoseDois);
        Assert.Equal(200, comando.DoseProduto1);
        ambiente.Pressionar(doses.ComandoDoseTres);
        Assert.Equal(300, comando.DoseProduto1);
        ambiente.Pressionar(doses.ComandoDoseUm);
        Assert.Equal(100, comando.DoseProduto1);
    }

    /// <summary>
    /// Saves three sections where one was configured. It then waits for the model to hold a
    /// controller instance different from the earlier one.
    /// </summary>
    [Fact]
    public void SalvarOutraQuantidadeDeSecoesReiniciaOControlador()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(2);
        var operacao = ambiente.Tela<ModeloApresentacaoSeletorFertilEletricoMapas>();
        var modelo = operacao.ModeloAplicacaoControladorFertilMotorEletrico;
        var anterior = modelo.Controlador;

        var configuracao = ambiente.Abrir<ModeloApresentacaoConfiguracaoDoAplicativoEletrico>();
        configuracao.QuantidadeSessao = 3;
        ambiente.Pressionar(configuracao.ComandoSalvar);
        ambiente.AguardarAte(() => modelo.Controlador is { } controlador && controlador != anterior);
        // After the change, a working device must still be selected and no dialog may have been
        // recorded.
        Assert.NotNull(operacao.MonitorDispositivos.MonitorDispositivosTrabalhando.Selecionado);
        Assert.Empty(ambiente.Dialogo.Mensagens);
    }

    /// <summary>
    /// After UpdateParametrosAplicativo, the default RPM reads "300" and one section is configured.
    /// </summary>
    [Fact]
    public void ConfiguracaoDoAplicativoMostraAsSecoesEGuardaOsNumerosComoMostrados()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(2);
        var modelo = ambiente.Tela<ModeloApresentacaoSeletorFertilEletricoMapas>().ModeloAplicacaoControladorFertilMotorEletrico;
        var controlador = modelo.Controlador;
        var configuracao = ambiente.Abrir<ModeloApresentacaoConfiguracaoDoAplicativoEletrico>();
        ambiente.Executar(configuracao.UpdateParametrosAplicativo);
        ambiente.AguardarAte(() => configuracao.RpmNoTesteDoMotor == "300");
        Assert.Equal(1, configuracao.QuantidadeSessao);

        var cultura = CultureInfo.CurrentCulture;
        // Under pt-BR the decimal separator is a comma. Storing 7.5 from the text "7.5" therefore
        // requires the point to be read as the decimal separator whatever the current culture is.
        CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
        try
        {
            configuracao.VelocidadeTeoricaDoTrabalho = "7.5";
            ambiente.Pressionar(configuracao.ComandoSalvar);
        }
        finally
        {
            // Restores the culture even if saving throws, so later tests do not run under pt-BR.
            CultureInfo.CurrentCulture = cultura;
        }
        var dispositivo = ambiente.Composicao.Registro.IdentidadeDispositivo;
        ambiente.AguardarAte(() => ambiente.Obter(() => RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(ambiente.Composicao.Bus, dispositivo, dispositivo))
            .Value.Parametros.VelocidadeTeorica == 7.5f);
        // The section count did not change, so the controller instance must stay the same.
        Assert.Same(controlador, modelo.Controlador);
    }

    /// <summary>
    /// Sets a 100 kg tank from the quantity screen and then fills 80.
    /// </summary>
    [Fact]
    public void QuantidadeDeProdutoConfiguraOTanqueEletricoEAbastece()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(2);
        var modelo = ambiente.Tela<ModeloApresentacaoSeletorFertilEletricoMapas>().ModeloAplicacaoControladorFertilMotorEletrico;
        var quantidade = ambiente.Abrir<ModeloApresentacaoQuantidadeDeProdutoEletrico>();
        ambiente.Pressionar(quantidade.ComandoConfigurar);
        var tanque = ambiente.Tela<ModeloApresentacaoConfiguracaoDoReservatorio>();
        tanque.CapacidadeDoTanque = 100;
        ambiente.Pressionar(tanque.ComandoSalvar);
        ambiente.Pressionar(tanque.ComandoVoltar);

        quantidade.Abastecer = 80;
        ambiente.Pressionar(quantidade.ComandoAbastecer);
        Assert.Equal(80f, modelo.Indicadores.QuantidadeProduto1);
        // Filling 80 into a 100 kg tank must show 80 on the indicator and 80 on the progress bar.
        Assert.Equal(80, quantidade.ProgressBarValue);
        ambiente.Pressionar(quantidade.ComandoConfigurar);
        // Reopening the configuration must show the saved capacity of 100.
        Assert.Equal(100f, ambiente.Tela<ModeloApresentacaoConfiguracaoDoReservatorio>().CapacidadeDoTanque);
    }

    [Fact]
    public void ListaDeAlarmesPaginaSemPassarDasPontas()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(2);
        var modelo = ambiente.Tela<ModeloApresentacaoSeletorFertilEletricoMapas>().ModeloAplicacaoControladorFertilMotorEletrico;
        var alarmes = ambiente.Abrir<ModeloApresentacaoListaDeAlarmes>();
        ambiente.Executar(() =>
        {
            for (var i = 0; i < 12; i++)
                modelo.ListBibliotecaAlarme.Add(new BibliotecaAlarme($"Alarme{i}", DateTime.Now));
        });
        Assert.Equal(3, alarmes.TotalPages);

        // Going back from page 0 stays on page 0, and going forward from the last page stays on
        // page 2.
        ambiente.Pressionar(alarmes.ComandoPreviousPage);
        Assert.Equal(0, alarmes.CurrentPage);
        ambiente.Pressionar(alarmes.ComandoLastPage);
        Assert.Equal(2, alarmes.CurrentPage);
        Assert.Equal(["Alarme10", "Alarme11"], alarmes.PaginacaoAlarmes.Select(a => a.Nome));
        ambiente.Pressionar(alarmes.ComandoNextPage);
        Assert.Equal(2, alarmes.CurrentPage);
        ambiente.Pressionar(alarmes.ComandoFirstPage);
        ambiente.Pressionar(alarmes.ComandoNextPage);
        Assert.Equal(["Alarme5", "Alarme6", "Alarme7", "Alarme8", "Alarme9"], alarmes.PaginacaoAlarmes.Select(a => a.Nome));
    }

    /// <summary>
    /// Starts and stops the weight test and the maximum-RPM test. It then tries to save a
    /// calibration with an empty weight and with a weight of 30.
    /// </summary>
    [Fact]
    public void CalibracaoEletricaEOTesteDeRpmParamOMotorERecusaPesoVazioEGuardaOPesoPorVolta()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(2);
        var modelo = ambiente.Tela<ModeloApresentacaoSeletorFertilEletricoMapas>().ModeloAplicacaoControladorFertilMotorEletrico;
        var calibracao = ambiente.Abrir<ModeloApresentacaoTesteCalibracaoEletrico>();
        ambiente.Executar(calibracao.InitializarParametrosAplicativoSpreader);
        ambiente.AguardarAte(() => calibracao.ParametrosAplicativoSpreader is not null);

        ambiente.Pressionar(calibracao.ComandoIniciarTesteFertilPeso);
        // The weight test must reach 300 RPM. After stopping, the RPM must drop to 0 within three
        // seconds.
        ambiente.AguardarAte(() => modelo.Sensores.RpmRealUm == 300);
        ambiente.Pressionar(calibracao.ComandoPararTesteFertilPeso);
        ambiente.AguardarAte(() => modelo.Sensores.RpmRealUm == 0, 3);

        var rpm = ambiente.Abrir<ModeloApresentacaoTesteRPMMaximoEletrico>();
        ambiente.Pressionar(rpm.ComandoIniciarTesteFertilTestRpm);
        // The maximum-RPM test must reach 1000 RPM. Stopping it must again bring the RPM back to
        // 0.
        ambiente.AguardarAte(() => modelo.Sensores.RpmRealUm == 1000);
        ambiente.Pressionar(rpm.ComandoPararTesteFertilTestRpm);
        ambiente.AguardarAte(() => modelo.Sensores.RpmRealUm == 0, 3);
        ambiente.Executar(() => ambiente.Composicao.Navegacao.PopAsync(rpm));

        // An empty weight must be refused with a dialog and leave CalibracaoProdutoUm null.
        calibracao.PesoTotalColetado = "";
        ambiente.Pressionar(calibracao.ComandoSalvarNovaCalibracao);
        Assert.Equal([": Preencha o peso coletado"], ambiente.Dialogo.Mensagens);
        Assert.Null(modelo.Parametros.CalibracaoProdutoUm);

        calibracao.PesoTotalColetado = "30";
        ambiente.Pressionar(calibracao.ComandoSalvarNovaCalibracao);
        Assert.Equal(": Calibração alterada", ambiente.Dialogo.Mensagens[^1]);
        // A collected weight of 30 must be saved as 0.6.
        Assert.Equal(0.6f, modelo.Parametros.CalibracaoProdutoUm);
    }

    /// <summary>
    /// Writes one shapefile with doses 100 and 300 and another with a uniform dose of 150. The
    /// first drives the map legend. The second is saved and then loaded by the navigation screen.
    /// </summary>
    [Fact]
    public void MapaDeDoseVariavelDoShapefileMostraAsFaixasDaLegenda()
    {
        var pasta = Directory.CreateTempSubdirectory();
        var caminho = Path.Combine(pasta.FullName, "doses.shp");
        var fabrica = new GeometryFactory();
        // Builds a 0.001-degree square at longitude x with the given dose in DOSE.
        Feature Quadrado(double x, double dose) => new(fabrica.CreatePolygon([new(x, -22), new(x + 0.001, -22), new(x + 0.001, -21.999),
            new(x, -21.999), new(x, -22)]), new AttributesTable { { "DOSE", dose } });
        Shapefile.WriteAllFeatures([Quadrado(-47, 100), Quadrado(-46.99, 300)], caminho);
        var uniforme = Path.Combine(pasta.FullName, "uniforme.shp");
        Shapefile.WriteAllFeatures([Quadrado(-47, 150), Quadrado(-46.99, 150)], uniforme);

        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(2);
        var doses = ambiente.Abrir<ModeloApresentacaoConfiguracaoDoseTeoricaEletrico>();
        doses.ShapeMap = new ShapeMap(caminho);
        var mapaUniforme = new ShapeMap(uniforme);
        // Both ShapeMap objects exist before the folder is deleted. Everything that follows must
        // work from what they have already read.
        pasta.Delete(true);
        ambiente.Pressionar(doses.VisualizarMapa);

        var mapa = ambiente.Tela<ModeloApresentacaoDoseTaxaVariadaEletrico>();
        Assert.Equal((100f, 200f, 300f), (mapa.DadoSensorMinimo, mapa.DadoSensorMedia, mapa.DadoSensorMaximo));
        // Two squares split into six legend bands. Only the first and last bands hold area, 50
        // percent each, because 100 and 300 are the extremes. The first band starts at 100 and the
        // last has no upper bound.
        Assert.Equal([50f, 0f, 0f, 0f, 0f, 50f], mapa.DefaultInfoList.Select(faixa => faixa.TaxValue));
        Assert.Equal(100f, mapa.DefaultInfoList[0].MinValue);
        Assert.Null(mapa.DefaultInfoList[^1].MaxValue);
        ambiente.Pressionar(mapa.VoltarTelaDoseTeorica);
        Assert.Same(doses, ambiente.Topo);

        doses.ShapeMap = mapaUniforme;
        ambiente.Executar(() => _ = doses.SavingShape());
        var navegacao = ambiente.Abrir<ModeloApresentacaoNavegacaoEletrico>();
        var carga = Task.CompletedTask;
        // Loading on the navigation screen must already have completed successfully once Executar
        // returns. It must yield a single layer with the two values of 150.
        ambiente.Executar(() => carga = navegacao.CarregarShapeAoInicializar());
        Assert.True(carga.IsCompletedSuccessfully);
        Assert.Equal([150f, 150f], Assert.Single(navegacao.ImportedPolygonos).Poligonos.Select(p => p.Coluna1));
    }
}
