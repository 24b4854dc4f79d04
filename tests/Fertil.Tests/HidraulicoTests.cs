/*
 * Drives the hydraulic fertilizer screens through the Ambiente harness. Each test starts a work,
 * opens screens, presses their commands and waits on sensor readings or model state. The tests
 * cover weight calibration, the navigation screen with simulated speed and tank alarms, the dose
 * table, the rpm and volume motor tests, saving application settings with no controller, and the
 * paged alarm list. Parameters are changed either through screen commands or directly through the
 * spreader application repository on the bus. Results are read back from the presentation model
 * and, where it matters, from the stored records.
 */
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposControlador;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Configuracao;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Controladores.Mensagens.Fertil.ComandoFertilEspecifico;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Utils;
using Solribex.Maquina.Mensagens.ModuloControlador.Alarmes.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Mathematics.Model.TimeDate;

namespace Fertil.Tests;

public class HidraulicoTests
{
    /// <summary>
    /// The motor test is set to 10 turns, so a collected weight of 5 must be stored as 5 / 10 = 0.5
    /// per turn. Empty and zero weights must leave the calibration unset.
    /// </summary>
    [Fact]
    public void CalibracaoPorPesoGiraOMotorEGuardaOPesoPorVolta()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(1);
        var operacao = ambiente.Tela<ModeloApresentacaoConfiguracaoFertilHidraulico>();
        var modelo = operacao.ModeloAplicacaoControladorFertilMotorHidraulico!;
        // Dose1 of 222 is saved through the theoretical dose screen first, so the end of the test
        // can prove that saving a calibration left it unchanged in both the model and the stored
        // record.
        var doses = ambiente.Rodar<ModeloApresentacaoConfiguracaoDoseTeoricaHidraulico, IdentidadeTipoControlador[], Solribex.Void>(
            ambiente.Composicao.Container.Resolve<ModeloApresentacaoConfiguracaoDoseTeoricaHidraulico>(), [modelo.IdentidadeTipoControlador]);
        doses.Dose1 = 222;
        ambiente.Pressionar(doses.ComandoSalvar);
        ambiente.Pressionar(doses.ComandoVoltar);
        var bus = ambiente.Composicao.Bus;
        var dispositivo = ambiente.Composicao.Registro.IdentidadeDispositivo;
        var aplicativo = ambiente.Obter(() => RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(bus, dispositivo, dispositivo)).Value;
        // The turn count used by the motor test is written straight into the stored spreader
        // application parameters. It is the divisor behind the 0.5 expected below.
        aplicativo.Parametros.QuantidadeDeGirosNoTesteMotor = 10;
        ambiente.Obter(() => RepositorioDispositivoAplicativoSpreader.Alterar(bus, dispositivo, aplicativo));
        ambiente.Pressionar(operacao.ComandoNavegarTelaCalibracao);
        ambiente.Pressionar(ambiente.Tela<ModeloApresentacaoTelaSelecaoInstalacaoOperacaoCalibracaoFertil>().BtnCalibracao);
        var teste = ambiente.Tela<ModeloApresentacaoTesteCalibracaoHidraulico>();
        var finalizados = 0;
        teste.EventCalibracaoFinalizou += (_, _) => finalizados++;
        // The screen's parameters load in the background, so the test waits for them before
        // pressing start.
        ambiente.Executar(teste.InitializarParametrosAplicativoSpreader);
        ambiente.AguardarAte(() => teste.ParametrosAplicativoSpreader is not null);

        ambiente.Pressionar(teste.ComandoIniciarTesteFertilPeso);
        Assert.True(modelo.TesteEmDesenvolvimentoCalibra);
        // The calibration run spins at 300 rpm. Stopping it must bring the reading to 0 and clear
        // the in-progress flag.
        ambiente.AguardarAte(() => modelo.Sensores.RpmRealUm == 300);
        ambiente.Pressionar(teste.ComandoPararTesteFertilPeso);
        ambiente.AguardarAte(() => modelo.Sensores.RpmRealUm == 0);
        Assert.False(modelo.TesteEmDesenvolvimentoCalibra);
        // A five-second delay is run on the composition's context before the finish event count is
        // checked, and the count must be exactly one.
        ambiente.Composicao.Contexto.Run(Task.Delay(5000));
        ambiente.Executar(() => { });
        Assert.Equal(1, finalizados);

        // Both an empty string and "0" are refused: saving with either leaves CalibracaoProdutoUm
        // null.
        foreach (var recusado in new[] { "", "0" })
        {
            teste.PesoTotalColetado = recusado;
            ambiente.Pressionar(teste.ComandoSalvarNovaCalibracao);
            Assert.Null(modelo.Parametros.CalibracaoProdutoUm);
        }

        teste.PesoTotalColetado = "5";
        ambiente.Pressionar(teste.ComandoSalvarNovaCalibracao);
        Assert.Equal(0.5f, modelo.Parametros.CalibracaoProdutoUm);
        // The stored controlled device is read back to prove that 0.5 reached the repository and
        // not only the in-memory model.
        var guardado = ambiente.Obter(() => RepositorioDispositivoControlandoFertil.Obter(ambiente.Composicao.Bus, dispositivo, dispositivo,
            IdentidadeTipoControladorFertil.Hidraulico));
        Assert.True(guardado.TryGetValue(out var dispositivoControlando, out _));
        Assert.Equal(0.5f, dispositivoControlando.Parametros.CalibracaoProdutoUm);
        Assert.Equal((222f, 222f), (dispositivoControlando.Parametros.Dose1, modelo.Parametros.Dose1));
    }

    /// <summary>
    /// Setup uses calibration 5, tank capacity 10 and alarm level 50, so the low-level alarm is
    /// expected once the tank holds 5 or less.
    /// </summary>
    [Fact]
    public void NavegacaoAbasteceELigaAAplicacaoQueGiraNaRotacaoDaDoseSimuladaGastaOTanqueEAvisaNivelBaixo()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(1);
        var modelo = ambiente.Tela<ModeloApresentacaoConfiguracaoFertilHidraulico>().ModeloAplicacaoControladorFertilMotorHidraulico!;
        Assert.NotNull(modelo.Controlador);
        modelo.ParametrosEditavel.CalibracaoProdutoUm = 5;
        modelo.ParametrosEditavel.Dose1 = 3000;
        modelo.ParametrosEditavel.CapacidadeDoTanqueP1 = 10;
        modelo.ParametrosEditavel.NivelDoAlarme = 50;
        ambiente.Pressionar(modelo.ComandoAlteraParametroFertil);

        var simulada = ambiente.Abrir<ModeloApresentacaoVelocidadeSimuladaHidraulico>();
        ambiente.Executar(simulada.InitializarParametrosAplicativoSpreader);
        ambiente.AguardarAte(() => simulada.ParametrosAplicativoSpreader is not null);
        (simulada.VelocidadeSimulada, simulada.Dose) = (18, 6000);
        // Pressing start twice leaves simulation off. The +1 and -1 steps then move the speed from
        // 18 to 19 and back, before a third press turns simulation on.
        ambiente.Pressionar(simulada.ComandoIniciarVelocidadeSImulada);
        ambiente.Pressionar(simulada.ComandoIniciarVelocidadeSImulada);
        Assert.False(modelo.StatusSimulado);
        ambiente.Pressionar(simulada.ComandoVelocidadeSimulada, "1");
        Assert.Equal(19f, simulada.VelocidadeSimulada);
        ambiente.Pressionar(simulada.ComandoVelocidadeSimulada, "-1");
        ambiente.Pressionar(simulada.ComandoIniciarVelocidadeSImulada);
        Assert.True(modelo.StatusSimulado);
        ambiente.Pressionar(simulada.ComandoVoltar);

        var navegacao = ambiente.Abrir<ModeloApresentacaoNavegacaoHidraulico>();
        ambiente.Pressionar(navegacao.ComandoAbastecer);
        var quantidade = ambiente.Tela<ModeloApresentacaoQuantidadeDeProdutoHidraulico>();
        // A fill amount of -1 fills the tank to its full capacity of 10, which the progress bar
        // shows as 100.
        quantidade.Abastecer = -1;
        ambiente.Pressionar(quantidade.ComandoAbastecer);
        Assert.Equal(10f, modelo.Indicadores.QuantidadeProduto1);
        Assert.Equal(100, quantidade.ProgressBarValue);
        ambiente.Pressionar(quantidade.ComandoBtnVoltar);

        ambiente.Pressionar(navegacao.ComandoAlterarStatus);
        Assert.True(modelo.Controlador!.StatusControlador.Status);

        ambiente.AguardarAte(() => Math.Abs(modelo.Sensores.RpmRealUm - 108f) < 0.01f);
        // At first exactly one alarm is recorded. Refilling 10 units by a ComandoAbastecerTanque
        // sent on the bus must lead to a second alarm entry.
        ambiente.AguardarAte(() => modelo.ListaApontamentoAlarmes.Count == 1);
        Assert.True(modelo.Indicadores.QuantidadeProduto1 <= 5f);
        Assert.Equal("NivelBaixoDoTanque", modelo.ListaApontamentoAlarmes[0].Identidade.IdentidadeAlarme.Nome);
        ambiente.Obter(() => ambiente.Composicao.Bus.Send(new ComandoAbastecerTanque(modelo.Identidade.IdentidadeDispositivo, modelo.Identidade,
            EnumProduto.PRODUTO_UM, 10, true)));
        ambiente.AguardarAte(() => modelo.ListaApontamentoAlarmes.Count == 2);

        // Turning section 0 off stops the motor, and turning it back on with true returns it to
        // 108 rpm.
        ambiente.Pressionar(modelo.ComandoAlterarStatusSecao, 0);
        ambiente.AguardarAte(() => modelo.Sensores.RpmRealUm == 0);
        ambiente.Pressionar(modelo.ComandoAlterarStatusSecao, true);
        ambiente.AguardarAte(() => Math.Abs(modelo.Sensores.RpmRealUm - 108f) < 0.01f);

        // Turning the controller off stops the motor and adds no further alarm, so the count stays
        // at 2.
        ambiente.Pressionar(navegacao.ComandoAlterarStatus);
        Assert.False(modelo.Controlador!.StatusControlador.Status);
        ambiente.AguardarAte(() => modelo.Sensores.RpmRealUm == 0);
        Assert.Equal(2, modelo.ListaApontamentoAlarmes.Count);
    }

    /// <summary>
    /// With calibration 0.5 and speed 7, both expected doses keep the 200:10 ratio of the rpm
    /// limits: 2857.14 × 7 ≈ 20000 and 142.857 × 7 ≈ 1000, which is 100 times each limit.
    /// </summary>
    [Fact]
    public void TabelaDeDosesCalculaAsDosesDosLimitesDeRotacaoPelaCalibracao()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(1);
        var modelo = ambiente.Tela<ModeloApresentacaoConfiguracaoFertilHidraulico>().ModeloAplicacaoControladorFertilMotorHidraulico!;
        modelo.ParametrosEditavel.CalibracaoProdutoUm = 0.5f;
        ambiente.Pressionar(modelo.ComandoAlteraParametroFertil);

        var tabela = ambiente.Abrir<ModeloApresentacaoTabelaDeDosesHidraulico>();
        ambiente.Executar(tabela.GetParameters);
        // Waits until all seven rows exist and the first has a computed maximum dose. The selected
        // dose starts as the first entry of the dose list.
        ambiente.AguardarAte(() => tabela.DadosTabelaAtualizada.Count == 7 && tabela.DadosTabelaAtualizada[0].DoseMaxima > 0);
        Assert.Equal(tabela.ListaDose[0], tabela.DoseSelecionada);
        var primeira = tabela.DadosTabelaAtualizada[0];
        Assert.Equal((7f, 200f, 10f), (primeira.Velocidade.Value, primeira.RpmMaximo, primeira.RpmMinimo));
        Assert.Equal(2857.14f, primeira.DoseMaxima, 0.01f);
        Assert.Equal(142.857f, primeira.DoseMinima, 0.01f);
    }

    /// <summary>
    /// The rpm test holds 1000 rpm until it is stopped. The volume test reaches 300 rpm and then
    /// drops back to 0 without a stop press.
    /// </summary>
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
        var finalizados = 0;
        volume.EventVolumeFinalizou += (_, _) => finalizados++;
        // The first volume run is started and stopped at once. The tank is then set to 100, so the
        // consumption of the second run can be measured.
        volume.PesoColetado = 5;
        ambiente.Pressionar(volume.ComandoIniciarTesteFertilPeso);
        ambiente.Pressionar(volume.ComandoPararTesteFertilPeso);
        modelo.ComandoFertilCapacidadeDoTanque.QuantidadeProduto = 100;
        ambiente.Pressionar(modelo.ComandoAlterarCapacidadeDoTanque);
        ambiente.Pressionar(volume.ComandoIniciarTesteFertilPeso);
        ambiente.AguardarAte(() => modelo.Sensores.RpmRealUm == 300);
        ambiente.AguardarAte(() => modelo.Sensores.RpmRealUm == 0);
        // The second run uses about 5 units, which leaves the tank between 94.9 and 95.1.
        Assert.InRange(modelo.Indicadores.QuantidadeProduto1!.Value, 94.9f, 95.1f);
        ambiente.AguardarAte(() => !modelo.TesteEmDesenvolvimentoVolume);
        ambiente.Executar(() => { });
        // Both runs, the stopped one and the one that ended by itself, must raise
        // EventVolumeFinalizou.
        Assert.Equal(2, finalizados);
    }

    /// <summary>
    /// The port "/dev/ttyOutra" gives an environment whose serial port is reported closed (see
    /// InicioTests), so this screen saves with no controller. The text "250" must arrive in the
    /// stored parameters as RpmCalibracao 250.
    /// </summary>
    [Fact]
    public void ConfiguracaoDoAplicativoSalvaSemControlador()
    {
        var ambiente = new Ambiente("/dev/ttyOutra");
        ambiente.IniciarTrabalho(1);
        var configuracao = ambiente.Abrir<ModeloApresentacaoConfiguracaoDoAplicativoHidraulico>();
        configuracao.RpmNoTesteDoMotor = "250";
        ambiente.Pressionar(configuracao.ComandoSalvar);
        var dispositivo = ambiente.Composicao.Registro.IdentidadeDispositivo;
        ambiente.AguardarAte(() => ambiente.Obter(() => RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(ambiente.Composicao.Bus, dispositivo, dispositivo))
            .Value.Parametros.RpmCalibracao == 250);
        ambiente.Executar(() => { });
    }

    [Fact]
    public void ListaDeAlarmesFiltradaVoltaParaUmaPaginaQueExiste()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(1);
        var modelo = ambiente.Tela<ModeloApresentacaoConfiguracaoFertilHidraulico>().ModeloAplicacaoControladorFertilMotorHidraulico!;
        var alarmes = ambiente.Abrir<ModeloApresentacaoListaDeAlarmesHidraulico>();
        // Twelve alarms are added one minute apart. Only the first is NivelBaixoDoTanque and the
        // rest are ErroDaDose, and together they fill three pages.
        ambiente.Executar(() =>
        {
            for (var i = 0; i < 12; i++)
                modelo.ListaApontamentoAlarmes.Add(new ApontamentoAlarme(new IdentidadeApontamentoAlarme(new IdentidadeAlarme(i == 0 ? "NivelBaixoDoTanque" : "ErroDaDose"),
                    CoarseSolribexEpochDateTime.FromDateTime(new DateTime(2026, 12, 10, 8, i, 0))), new IdentidadeSessaoDeTrabalho()));
        });
        ambiente.Pressionar(alarmes.ComandoLastPage);
        Assert.Equal(3, alarmes.CurrentPage);

        // Filtering down to the single NivelBaixoDoTanque entry leaves one page, so the current
        // page must fall back from 3 to 1.
        alarmes.TipoDeAlarmeSelecionado = "NivelBaixoDoTanque";
        alarmes.SortColumnName = nameof(AlarmData.Time);
        Assert.Equal((1, 1), (alarmes.TotalPages, alarmes.CurrentPage));
        Assert.Equal("NivelBaixoDoTanque", Assert.Single(alarmes.PaginacaoAlarmes).Name);
    }
}
