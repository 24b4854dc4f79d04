/*
 * Tests the report screens against records sent over the bus: alarm records tied to sessions of
 * the current work, and work sessions that hold indicator dictionaries. The helper reads the work
 * of the device's current session. Each test uses it to build the Fertil work-by-application
 * identity. The alarm list is checked for paging, newest-first order, type and session filters,
 * sort toggling and later additions. Both reports are checked for summing session indicators and
 * turning productive, idle and travel time into percentages.
 */
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Sensores;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Resources;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Utils;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Alarmes.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Mathematics.Model.TimeDate;
using Void = Solribex.Void;

namespace Fertil.Tests;

public class RelatoriosTests
{
    /// <summary>
    /// Asks the bus for the device session and takes its work identity, so a work must already have
    /// been started.
    /// </summary>
    private static IdentidadeTrabalho TrabalhoDaSessao(Ambiente ambiente) =>
        ambiente.Obter(() => ambiente.Composicao.Bus.Send(new ObterSessaoDoDispositivo())).Value.Comando.IdentidadeTrabalho!;

    [Fact]
    public void ListaGeralPaginaOsAlarmesDoTrabalhoPorTipoEPelaSessaoAtual()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(1);
        var composicao = ambiente.Composicao;
        var dispositivo = composicao.Registro.IdentidadeDispositivo;
        var trabalho = TrabalhoDaSessao(ambiente);
        var trabalhoPorAplicacao = new IdentidadeTrabalhoPorAplicacao(trabalho, FabricaIdentidadeTipoAplicacao.Fertil);
        // Sessions 1 and 2 play the earlier and the current session. The four NivelBaixoDoTanque
        // alarms go to the first and the ErroDaDose alarms to the second.
        var anterior = new IdentidadeSessaoDeTrabalho(new IdentidadeDispositivoAplicando(dispositivo), 1);
        var atual = new IdentidadeSessaoDeTrabalho(new IdentidadeDispositivoAplicando(dispositivo), 2);
        void Apontar(string alarme, int minuto, IdentidadeSessaoDeTrabalho sessao) => ambiente.Obter(() => composicao.Bus.Send(
            new CadastrarApontamentoAlarme<SensoresFertil>(dispositivo, trabalhoPorAplicacao, new ApontamentoAlarme(new IdentidadeApontamentoAlarme(
                new IdentidadeAlarme(alarme), CoarseSolribexEpochDateTime.FromDateTime(new DateTime(2026, 12, 10, 8, minuto, 0))), sessao))));
        for (var minuto = 0; minuto < 4; minuto++)
            Apontar("NivelBaixoDoTanque", minuto, anterior);
        Apontar("ErroDaDose", 10, atual);
        Apontar("ErroDaDose", 11, atual);

        var lista = ambiente.Rodar<ModeloApresentacaoListaDeAlarmes, IdentidadeTrabalho, Void>(
            new(composicao.Bus, composicao.Contexto, composicao.Navegacao), trabalho);
        // Six alarms give two pages: five on the first, newest first, and the oldest, 08:00, alone
        // on the second.
        Assert.Equal(2, lista.TotalPages);
        Assert.Equal(["08:11:00", "08:10:00", "08:03:00", "08:02:00", "08:01:00"], lista.PaginacaoAlarmes.Select(a => a.Time));
        ambiente.Pressionar(lista.ComandoNextPage);
        Assert.Equal("08:00:00", Assert.Single(lista.PaginacaoAlarmes).Time);

        lista.TipoDeAlarmeSelecionado = "NivelBaixoDoTanque";
        Assert.Equal((1, 4), (lista.TotalPages, lista.PaginacaoAlarmes.Count));
        // "---" clears the type filter. Choosing the current session then keeps only the two
        // alarms of session 2.
        lista.TipoDeAlarmeSelecionado = "---";
        lista.EscolhaGeral = StringsFertil.ApresentacaoRelatorioSessaoAtual;
        Assert.Equal(["08:11:00", "08:10:00"], lista.PaginacaoAlarmes.Select(a => a.Time));
        // Setting the same sort column twice toggles the order: ascending first, then back to
        // descending.
        lista.SortColumnName = nameof(AlarmData.Time);
        Assert.Equal(["08:10:00", "08:11:00"], lista.PaginacaoAlarmes.Select(a => a.Time));
        lista.SortColumnName = nameof(AlarmData.Time);
        Assert.Equal(["08:11:00", "08:10:00"], lista.PaginacaoAlarmes.Select(a => a.Time));

        // An alarm recorded after the list was opened shows up without reopening the list.
        Apontar("ErroDaDose", 12, atual);
        Assert.Equal(["08:12:00", "08:11:00", "08:10:00"], lista.PaginacaoAlarmes.Select(a => a.Time));
    }

    [Fact]
    public void RelatorioSomaCadaSessaoDeTrabalhoGuardadaAoFinalizarEDaAsPorcentagensDeTempo()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(1);
        var composicao = ambiente.Composicao;
        var modelo = ambiente.Tela<ModeloApresentacaoConfiguracaoFertilHidraulico>().ModeloAplicacaoControladorFertilMotorHidraulico!;
        // Each of the two sessions runs until at least one unit of idle time has built up and is
        // then finalized, which stores it. Both stored values must lie between 1 and 1.5.
        ambiente.AguardarAte(() => modelo.Indicadores.TempoImprodutivo?.Value >= 1);
        ambiente.Pressionar(modelo.ComandoFinalizar);
        ambiente.Pressionar(modelo.ComandoInicializar);
        ambiente.AguardarAte(() => modelo.Indicadores.TempoImprodutivo?.Value >= 1);
        ambiente.Pressionar(modelo.ComandoFinalizar);
        var trabalho = TrabalhoDaSessao(ambiente);
        var trabalhoPorAplicacao = new IdentidadeTrabalhoPorAplicacao(trabalho, FabricaIdentidadeTipoAplicacao.Fertil);
        var sessoes = ambiente.Obter(() => composicao.Bus.Send(new ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao(composicao.Registro.IdentidadeDispositivo,
            trabalhoPorAplicacao, 0, 10, false))).Value.Itens;
        var paradas = sessoes.Select(sessao => sessao.ColecaoValorIndicador.ListaIndicadores["TempoImprodutivo"]).ToArray();
        Assert.Equal(2, paradas.Length);
        Assert.All(paradas, parada => Assert.InRange(parada, 1f, 1.5f));
        var parado = paradas.Sum();
        // A third session is stored by hand with productive time three times the idle total p. The
        // percentages come to 3p / 4p = 75% and p / 4p = 25%, with no travel time.
        ambiente.Obter(() => composicao.Bus.Send(new CadastrarSessaoDeTrabalho(composicao.Registro.IdentidadeDispositivo, trabalhoPorAplicacao,
            new SessaoDeTrabalho(new IdentidadeSessaoDeTrabalho(), new ColecaoValorIndicador(new Dictionary<string, float>
            {
                ["TempoProdutivo"] = 3 * parado,
                ["Rendimento"] = 9,
                ["VelocidadeMinima"] = 2,
                ["VelocidadeMaxima"] = 12
            })))));

        var relatorio = ambiente.Rodar<ModeloApresentacaoRelatorio, IdentidadeTrabalho, Void>(
            new(composicao.Bus, ambiente.Dialogo, composicao.Navegacao, composicao.Contexto), trabalho);
        // Rendimento 9 in one of three sessions yields 3, which is 9 / 3. Minimum and maximum
        // speed come straight from the hand-made session.
        Assert.Equal(3f, relatorio.Indicadores.Rendimento);
        Assert.Equal((2f, 12f), (relatorio.Indicadores.VelocidadeMinima, relatorio.Indicadores.VelocidadeMaxima));
        Assert.Equal((3 * parado, parado), (relatorio.Indicadores.TempoProdutivo!.Value.Value, relatorio.Indicadores.TempoImprodutivo!.Value.Value));
        Assert.Equal(("75.00%", "25.00%", "0.00%"), (relatorio.TrabalhadoPorcentagem, relatorio.ParadoPorcentagem, relatorio.EmTransladoPorcentagem));
    }

    [Fact]
    public void RelatorioDoTrabalhoSomaSoAsSessoesDesseTrabalhoEDaAsPorcentagens()
    {
        var ambiente = new Ambiente();
        ambiente.IniciarTrabalho(1);
        var composicao = ambiente.Composicao;
        var trabalho = TrabalhoDaSessao(ambiente);
        var outro = ambiente.Obter(() => composicao.Bus.Send(new CadastrarTrabalho(composicao.Registro.IdentidadeDispositivo, "Outro", null)));
        void Guardar(IdentidadeTrabalho doTrabalho, float produtivo, float parado) => ambiente.Obter(() => composicao.Bus.Send(new CadastrarSessaoDeTrabalho(
            composicao.Registro.IdentidadeDispositivo, new IdentidadeTrabalhoPorAplicacao(doTrabalho, FabricaIdentidadeTipoAplicacao.Fertil),
            new SessaoDeTrabalho(new IdentidadeSessaoDeTrabalho(), new ColecaoValorIndicador(new Dictionary<string, float>
            {
                ["TempoProdutivo"] = produtivo,
                ["TempoImprodutivo"] = parado
            })))));
        // The two sessions of this work sum to 60 productive and 40 idle, which is 60% and 40% of
        // 100. The 500/500 session of the other work must not be counted.
        Guardar(trabalho, 40, 10);
        Guardar(trabalho, 20, 30);
        Guardar(outro, 500, 500);

        var relatorio = ambiente.Rodar<ModeloApresentacaoRelatorioTrabalho, IdentidadeTrabalho, Void>(
            new(composicao.Bus, ambiente.Dialogo, composicao.Navegacao, composicao.Contexto), trabalho);
        relatorio.EscolhaGeral = StringsFertil.ApresentacaoRelatorioGeral;
        Assert.Equal((60f, 40f), (relatorio.Indicadores.TempoProdutivo!.Value.Value, relatorio.Indicadores.TempoImprodutivo!.Value.Value));
        Assert.Equal(("60.00%", "40.00%", "0.00%"), (relatorio.TrabalhadoPorcentagem, relatorio.ParadoPorcentagem, relatorio.EmTransladoPorcentagem));
    }
}
