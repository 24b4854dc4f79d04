// Stand-in for the terminal registry's messages (queries and commands sent over the bus).
namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo
{
    using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
    using Solribex.Framework.Aplicacao.Messaging;
    using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;

    public sealed record ObterSessaoDoDispositivo(IdentidadeDispositivo? IdentidadeDispositivo = null, IdentidadeSessaoDoDispositivo? Identidade = null)
        : Message<Result<SessaoDoDispositivo, AvisosSessaoDoDispositivo>>
    {
        public IdentidadeDispositivo? IdDoDispositivo { get => IdentidadeDispositivo; init => IdentidadeDispositivo = value; }
    }

    public sealed record AlterarComandoSessaoDoDispositivo(IdentidadeDispositivo Solicitante, IdentidadeSessaoDoDispositivo Identidade, ComandoSessaoDoDispositivo Comando)
        : Message<AvisosSessaoDoDispositivo>;
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos
{
    using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
    using Solribex.Framework.Aplicacao.Messaging;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;

    public sealed record ObterTrabalho(IdentidadeDispositivo Solicitante, IdentidadeTrabalho Identidade) : Message<Result<Trabalho, AvisosTrabalho>>
    {
        public ObterTrabalho() : this(IdentidadeDispositivo.Nenhum, new IdentidadeTrabalho())
        {
        }

        public IdentidadeDispositivo AplicacaoEmExecucao { get => Solicitante; init => Solicitante = value; }

        public IdentidadeTrabalho IdTrabalho { get => Identidade; init => Identidade = value; }
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao
{
    using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
    using Solribex.Framework.Aplicacao.Messaging;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;

    public sealed record ObterTrabalhoPorAplicacao(IdentidadeDispositivo Solicitante, IdentidadeTrabalhoPorAplicacao Identidade)
        : Message<Result<TrabalhoPorAplicacao, AvisosTrabalhoPorAplicacao>>;

    public sealed record CadastrarTrabalhoPorAplicacao(IdentidadeDispositivo Solicitante, TrabalhoPorAplicacao TrabalhoPorAplicacao)
        : Message<AvisosTrabalhoPorAplicacao>;

    public sealed record AlterarTrabalhoPorAplicacao(IdentidadeDispositivo Solicitante, TrabalhoPorAplicacao TrabalhoPorAplicacao)
        : Message<AvisosTrabalhoPorAplicacao>;
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Operadores
{
    using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
    using Solribex.Framework.Aplicacao.Messaging;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Operadores.Dados;

    public sealed record ObterOperador(IdentidadeDispositivo Solicitante, IdentidadeOperador Identidade) : Message<Result<Operador, AvisosOperador>>;
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Veiculos
{
    using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
    using Solribex.Framework.Aplicacao.Messaging;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Veiculos.Dados;

    public sealed record ObterVeiculo(IdentidadeDispositivo Solicitante, IdentidadeVeiculo Identidade) : Message<Result<Veiculo, AvisosVeiculo>>;
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes
{
    using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
    using Solribex.Framework.Aplicacao.Messaging;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes.Dados;

    public sealed class ObterCliente(IdentidadeDispositivo identidadeDispositivo, IdentidadeCliente? identidadeCliente) : Message<Result<Cliente, AvisosCliente>>
    {
        public IdentidadeDispositivo Solicitante => identidadeDispositivo;

        public IdentidadeCliente? Identidade => identidadeCliente;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos
{
    using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
    using Solribex.Framework.Aplicacao.Messaging;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes.Dados;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;

    public sealed record ObterTodosTrabalhos(IdentidadeDispositivo Solicitante) : Message<List<Trabalho>>;

    public sealed record CadastrarTrabalho(IdentidadeDispositivo Solicitante, string Nome, IdentidadeCliente? IdentidadeCliente) : Message<IdentidadeTrabalho>;
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados
{
    public enum AvisosDispositivo
    {
        Nenhum,
        NumeroSerieNaoCadastrado
    }

    public sealed record NumeroSerieDoDispositivo(string NumeroSerie);
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Versionamento.Dados
{
    public enum AvisosVersao
    {
        Nenhum,
        VersaoNaoCadastrada
    }

    public sealed record Versao(string UltimaAtualizacao);
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Versionamento
{
    using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
    using Solribex.Framework.Aplicacao.Messaging;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Versionamento.Dados;

    public sealed record ObterVersao(IdentidadeDispositivo Solicitante) : Message<Result<Versao, AvisosVersao>>;

    public sealed record ObterNumeroSerieDoDispositivo : Message<Result<NumeroSerieDoDispositivo, AvisosDispositivo>>;
}
