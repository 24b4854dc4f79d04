// Stand-in for the terminal registry's typed jobs per application: Fertil goals kept per job and the repository that reads or creates them.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mathematics.Model.TimeDate;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Alarmes.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TrabalhosPorAplicacao
{
    public sealed record Meta(float Media);

    public abstract class Metas
    {
        public Dictionary<string, float> ParaColecao() =>
            GetType().GetProperties().Where(p => p.PropertyType == typeof(Meta) && p.GetValue(this) is Meta)
                .ToDictionary(p => p.Name, p => ((Meta)p.GetValue(this)!).Media);

        public static T DaColecao<T>(IReadOnlyDictionary<string, float> colecao) where T : Metas, new()
        {
            var metas = new T();
            foreach (var (nome, media) in colecao)
                typeof(T).GetProperty(nome)?.SetValue(metas, new Meta(media));
            return metas;
        }
    }

    public sealed class TrabalhoPorAplicacao<TSensor, TAlarme, TIndicador>(
        IdentidadeTrabalhoPorAplicacao identidade,
        IdentidadeCliente? identidadeCliente,
        InformacaoSerializada informacaoPlanejamento,
        InformacaoSerializada informacaoExecucao,
        CoarseSolribexEpochDateTime dataInicio,
        CoarseSolribexEpochDateTime dataFim,
        TSensor metaSensor,
        TAlarme metaAlarme,
        TIndicador metaIndicador,
        TSensor resumoSensor,
        TAlarme resumoAlarme,
        TIndicador resumoIndicador)
        where TSensor : Metas, new()
        where TAlarme : Metas, new()
        where TIndicador : Metas, new()
    {
        public TrabalhoPorAplicacao(IdentidadeTrabalhoPorAplicacao identidade, InformacaoSerializada informacaoPlanejamento,
            InformacaoSerializada informacaoExecucao, CoarseSolribexEpochDateTime dataInicio, CoarseSolribexEpochDateTime dataFim, TSensor metaSensor,
            TAlarme metaAlarme, TIndicador metaIndicador, TSensor resumoSensor, TAlarme resumoAlarme, TIndicador resumoIndicador)
            : this(identidade, null, informacaoPlanejamento, informacaoExecucao, dataInicio, dataFim, metaSensor, metaAlarme, metaIndicador,
                resumoSensor, resumoAlarme, resumoIndicador)
        {
        }

        public IdentidadeTrabalhoPorAplicacao Identidade => identidade;
        public IdentidadeCliente? IdentidadeCliente => identidadeCliente;
        public InformacaoSerializada InformacaoPlanejamento => informacaoPlanejamento;
        public InformacaoSerializada InformacaoExecucao => informacaoExecucao;
        public CoarseSolribexEpochDateTime DataInicio => dataInicio;
        public CoarseSolribexEpochDateTime DataFim => dataFim;
        public TSensor MetaSensor => metaSensor;
        public TAlarme MetaAlarme => metaAlarme;
        public TIndicador MetaIndicador => metaIndicador;
        public TSensor ResumoSensor => resumoSensor;
        public TAlarme ResumoAlarme => resumoAlarme;
        public TIndicador ResumoIndicador => resumoIndicador;

        public TrabalhoPorAplicacao CriarTrabalhoPorAplicacao() => new(identidade, identidadeCliente, informacaoPlanejamento, informacaoExecucao,
            dataInicio, dataFim, Colecao<ColecaoMetaSensor>(metaSensor), Colecao<ColecaoMetaAlarme>(metaAlarme), Colecao<ColecaoMetaIndicador>(metaIndicador),
            Colecao<ColecaoMetaSensor>(resumoSensor), Colecao<ColecaoMetaAlarme>(resumoAlarme), Colecao<ColecaoMetaIndicador>(resumoIndicador));

        public static TrabalhoPorAplicacao<TSensor, TAlarme, TIndicador> Criar(TrabalhoPorAplicacao t) => new(t.Identidade, t.IdentidadeCliente,
            t.InformacaoPlanejamento, t.InformacaoExecucao, t.DataInicio, t.DataFim, Metas.DaColecao<TSensor>(t.MetaSensor),
            Metas.DaColecao<TAlarme>(t.MetaAlarme), Metas.DaColecao<TIndicador>(t.MetaIndicador), Metas.DaColecao<TSensor>(t.ResumoSensor),
            Metas.DaColecao<TAlarme>(t.ResumoAlarme), Metas.DaColecao<TIndicador>(t.ResumoIndicador));

        private static TColecao Colecao<TColecao>(Metas metas) where TColecao : Dictionary<string, float>, new()
        {
            var colecao = new TColecao();
            foreach (var (nome, media) in metas.ParaColecao())
                colecao[nome] = media;
            return colecao;
        }
    }

    public static class RepositorioTrabalhoPorAplicacao
    {
        public static async Task<Result<TrabalhoPorAplicacao<TSensor, TAlarme, TIndicador>, AvisosTrabalhoPorAplicacao>> Obter<TSensor, TAlarme, TIndicador>(
            Bus bus, IdentidadeDispositivo solicitante, IdentidadeTrabalhoPorAplicacao identidade, CancellationToken cancellationToken = default)
            where TSensor : Metas, new() where TAlarme : Metas, new() where TIndicador : Metas, new()
        {
            var consulta = await bus.Send(new ObterTrabalhoPorAplicacao(solicitante, identidade), cancellationToken).ConfigureAwait(false);
            if (!consulta.TryGetValue(out var trabalho, out var avisos))
                return avisos;
            return new(TrabalhoPorAplicacao<TSensor, TAlarme, TIndicador>.Criar(trabalho), AvisosTrabalhoPorAplicacao.Nenhum);
        }

        public static async Task<Result<TrabalhoPorAplicacao<TSensor, TAlarme, TIndicador>, AvisosTrabalhoPorAplicacao>> ObterOuInicializar<TSensor, TAlarme, TIndicador>(
            Bus bus, IdentidadeDispositivo solicitante, IdentidadeTrabalhoPorAplicacao identidade, CancellationToken cancellationToken = default)
            where TSensor : Metas, new() where TAlarme : Metas, new() where TIndicador : Metas, new()
        {
            var consulta = await Obter<TSensor, TAlarme, TIndicador>(bus, solicitante, identidade, cancellationToken).ConfigureAwait(false);
            if (consulta.HasValue)
                return consulta;
            var agora = CoarseSolribexEpochDateTime.FromDateTime(DateTime.Now);
            var novo = new TrabalhoPorAplicacao<TSensor, TAlarme, TIndicador>(identidade, null, new InformacaoSerializada(), new InformacaoSerializada(),
                agora, agora, new TSensor(), new TAlarme(), new TIndicador(), new TSensor(), new TAlarme(), new TIndicador());
            var avisos = await bus.Send(new CadastrarTrabalhoPorAplicacao(solicitante, novo.CriarTrabalhoPorAplicacao()), cancellationToken).ConfigureAwait(false);
            if (avisos != AvisosTrabalhoPorAplicacao.Nenhum)
                return avisos;
            return new(novo, avisos);
        }
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Sensores
{
    using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TrabalhosPorAplicacao;

    public sealed class MetasSensorFertil : Metas
    {
        public Meta? DoseTeoricaUm { get; set; }
        public Meta? DoseTeoricaDois { get; set; }
        public Meta? DoseTeoricaTres { get; set; }
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Alarmes
{
    using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TrabalhosPorAplicacao;

    public sealed class MetasAlarmeFertil : Metas;
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Indicadores
{
    using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TrabalhosPorAplicacao;

    public sealed class MetasIndicadorFertil : Metas;
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TrabalhosPorAplicacao
{
    using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao;
    using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TrabalhosPorAplicacao;
    using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Alarmes;
    using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Indicadores;
    using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Sensores;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;

    public static class RepositorioTrabalhoPorAplicacaoFertil
    {
        public static Task<Result<TrabalhoPorAplicacao<MetasSensorFertil, MetasAlarmeFertil, MetasIndicadorFertil>, AvisosTrabalhoPorAplicacao>> ObterOuInicializar(
            Bus bus, IdentidadeDispositivo solicitante, IdentidadeTrabalho identidadeTrabalho) =>
            RepositorioTrabalhoPorAplicacao.ObterOuInicializar<MetasSensorFertil, MetasAlarmeFertil, MetasIndicadorFertil>(bus, solicitante,
                new IdentidadeTrabalhoPorAplicacao(identidadeTrabalho, FabricaIdentidadeTipoAplicacao.Fertil));
    }
}
