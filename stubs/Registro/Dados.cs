// Stand-in for the terminal registry's stored data (device session, jobs, jobs per application, operators, vehicles, clients).
namespace Solribex.Mathematics.Model.TimeDate
{
    public readonly record struct CoarseSolribexEpochDateTime(long Segundos)
    {
        private static readonly DateTime Epoca = new(2000, 1, 1);

        public static CoarseSolribexEpochDateTime FromDateTime(DateTime data) => new((long)(data - Epoca).TotalSeconds);

        public DateTime ToDateTime() => Epoca.AddSeconds(Segundos);
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados
{
    using Solribex.Mathematics.Model.Dimensions.Length;

    public sealed record SessaoDeTrabalhoSecao(Metre Largura);
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados
{
    public sealed record IdentidadeSensor(string Nome);

    public sealed class ColecaoMetaSensor : Dictionary<string, float>;
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.Alarmes.Dados
{
    public sealed class ColecaoMetaAlarme : Dictionary<string, float>;
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados
{
    public sealed class ColecaoMetaIndicador : Dictionary<string, float>;
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados
{
    using Solribex.Mathematics.Model.TimeDate;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes.Dados;
    using Solribex.Maquina.Mensagens.ModuloControlador.Alarmes.Dados;
    using Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;
    using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;

    public sealed class InformacaoSerializada(int code = 0, string data = "")
    {
        public int Code => code;

        public string Data => data;

        public InformacaoSerializada Clone() => new(code, data);
    }

    public enum AvisosTrabalhoPorAplicacao
    {
        Nenhum,
        TrabalhoPorAplicacaoNaoEncontrado,
        TrabalhoPorAplicacaoJaCadastrado
    }

    public class TrabalhoPorAplicacao(
        IdentidadeTrabalhoPorAplicacao identidade,
        IdentidadeCliente? identidadeCliente,
        InformacaoSerializada informacaoPlanejamento,
        InformacaoSerializada informacaoExecucao,
        CoarseSolribexEpochDateTime dataInicio,
        CoarseSolribexEpochDateTime dataFim,
        ColecaoMetaSensor metaSensor,
        ColecaoMetaAlarme metaAlarme,
        ColecaoMetaIndicador metaIndicador,
        ColecaoMetaSensor resumoSensor,
        ColecaoMetaAlarme resumoAlarme,
        ColecaoMetaIndicador resumoIndicador)
    {
        public IdentidadeTrabalhoPorAplicacao Identidade => identidade;
        public IdentidadeCliente? IdentidadeCliente => identidadeCliente;
        public InformacaoSerializada InformacaoPlanejamento { get; set; } = informacaoPlanejamento;
        public InformacaoSerializada InformacaoExecucao => informacaoExecucao;
        public CoarseSolribexEpochDateTime DataInicio => dataInicio;
        public CoarseSolribexEpochDateTime DataFim => dataFim;
        public ColecaoMetaSensor MetaSensor => metaSensor;
        public ColecaoMetaAlarme MetaAlarme => metaAlarme;
        public ColecaoMetaIndicador MetaIndicador => metaIndicador;
        public ColecaoMetaSensor ResumoSensor => resumoSensor;
        public ColecaoMetaAlarme ResumoAlarme => resumoAlarme;
        public ColecaoMetaIndicador ResumoIndicador => resumoIndicador;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados
{
    using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes.Dados;
    using Solribex.Mathematics.Model.Geometry.DoublePrecision;

    public enum AvisosTrabalho
    {
        Nenhum,
        TrabalhoNaoEncontrado,
        TipoDeInformacaoDiferente
    }

    public sealed class Trabalho(IdentidadeTrabalho identidade, string nome, IdentidadeCliente? identidadeCliente = null)
    {
        public IdentidadeTrabalho Identidade => identidade;
        public string Nome => nome;
        public IdentidadeCliente? IdentidadeCliente => identidadeCliente;
        public AndamentoTrabalho Andamento { get; } = new();
        public MaquinaTrabalho Maquina { get; } = new(FabricaIdentidadeAplicativo.Spreader);
    }

    public sealed class AndamentoTrabalho
    {
        public List<Polygon2D> PoligonosPercorridos { get; } = [];
        public List<Polygon2D> PoligonosNaoPercorridos { get; } = [];
    }

    public sealed record MaquinaTrabalho(IdentidadeAplicativo TipoDeMaquina);
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Operadores.Dados
{
    public enum AvisosOperador
    {
        Nenhum,
        OperadorNaoEncontrado
    }

    public sealed record Operador(IdentidadeOperador Identidade, string Nome);
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Veiculos.Dados
{
    public enum AvisosVeiculo
    {
        Nenhum,
        VeiculoNaoEncontrado
    }

    public sealed record Veiculo(IdentidadeVeiculo Identidade, string Nome);
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes.Dados
{
    public enum AvisosCliente
    {
        Nenhum,
        ClienteNaoEncontrado
    }

    public sealed record Cliente(IdentidadeCliente Identidade, string Nome);
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo
{
    public enum AvisosSessaoDoDispositivo
    {
        Nenhum = 0,
        Sucesso = 0,
        NENHUM = 0,
        SessaoDoDispositivoNaoEncontrada,
        RedeEletronicaIndisponivel
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados
{
    using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes.Dados;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Operadores.Dados;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Veiculos.Dados;

    public sealed class ComandoSessaoDoDispositivo
    {
        public IdentidadeOperador? IdentidadeOperador { get; set; }
        public IdentidadeVeiculo? IdentidadeVeiculo { get; set; }
        public IdentidadeTrabalho? IdentidadeTrabalho { get; set; }

        public ComandoSessaoDoDispositivo Clone() => (ComandoSessaoDoDispositivo)MemberwiseClone();
    }

    public sealed class ConfiguracaoSessaoDoDispositivo
    {
        public IdentidadeCliente? IdentidadeCliente { get; set; }
    }

    public sealed class SessaoDoDispositivo(IdentidadeSessaoDoDispositivo identidade, ConfiguracaoSessaoDoDispositivo configuracao, ComandoSessaoDoDispositivo comando)
    {
        public SessaoDoDispositivo() : this(new IdentidadeSessaoDoDispositivo(), new ConfiguracaoSessaoDoDispositivo(), new ComandoSessaoDoDispositivo())
        {
        }

        public IdentidadeSessaoDoDispositivo Identidade => identidade;
        public ConfiguracaoSessaoDoDispositivo Configuracao => configuracao;
        public ComandoSessaoDoDispositivo Comando => comando;
        public IdentidadeDispositivo AplicacaoEmExecucao => identidade.IdentidadeDispositivo;
    }
}
