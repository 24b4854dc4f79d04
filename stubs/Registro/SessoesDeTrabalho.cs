// Stand-in for the terminal registry's work sessions and alarm notes, kept per job per application and read back as pages.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados
{
    public sealed record IdentidadeDispositivoAplicando(IdentidadeDispositivo IdentidadeDispositivo);

    public sealed record IdentidadeSessaoDeTrabalho(IdentidadeDispositivoAplicando IdentidadeDispositivoAplicando, long Valor)
    {
        public IdentidadeSessaoDeTrabalho() : this(new IdentidadeDispositivoAplicando(IdentidadeDispositivo.Nenhum), 0)
        {
        }
    }

    public sealed record ColecaoValorIndicador(IReadOnlyDictionary<string, float> ListaIndicadores);

    public sealed record SessaoDeTrabalho(IdentidadeSessaoDeTrabalho Identidade, ColecaoValorIndicador ColecaoValorIndicador);
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho
{
    public enum AvisosSessaoDeTrabalho
    {
        Nenhum
    }

    public sealed record CadastrarSessaoDeTrabalho(IdentidadeDispositivo Solicitante, IdentidadeTrabalhoPorAplicacao TrabalhoPorAplicacao, SessaoDeTrabalho SessaoDeTrabalho)
        : Message<AvisosSessaoDeTrabalho>;

    public sealed record ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao(IdentidadeDispositivo Solicitante, IdentidadeTrabalhoPorAplicacao? Identidade,
        int Inicio, int Quantidade, bool Decrescente) : Message<Result<PaginaResultado<SessaoDeTrabalho>, AvisosSessaoDeTrabalho>>
    {
        public ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao() : this(IdentidadeDispositivo.Nenhum, null, 0, int.MaxValue, false)
        {
        }

        public ObterTodasSessoesDeTrabalho? TodasSessoesDeTrabalho { get; init; }

        public ObterTrabalhoPorAplicacao? TrabalhoPorAplicacao { get; init; }
    }

    public sealed class ObterTodasSessoesDeTrabalho
    {
        public IdentidadeDispositivo? AplicacaoEmExecucao { get; init; }
        public IdentidadeTrabalho? IdTrabalho { get; init; }
    }

    public sealed class ObterTrabalhoPorAplicacao
    {
        public IdentidadeDispositivo? AplicacaoEmExecucao { get; init; }
        public IdentidadeTrabalho? IdTrabalho { get; init; }
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme
{
    public enum AvisosApontamentoAlarme
    {
        Nenhum
    }

    public sealed record CadastrarApontamentoAlarme<TSensores>(IdentidadeDispositivo Solicitante, IdentidadeTrabalhoPorAplicacao TrabalhoPorAplicacao,
        ApontamentoAlarme ApontamentoAlarme) : Message<AvisosApontamentoAlarme>;

    public sealed record ObterTodasApontamentosAlarmePorTrabalhoPorAplicacao(IdentidadeDispositivo Solicitante, IdentidadeTrabalhoPorAplicacao Identidade,
        int Inicio, int Quantidade, bool Decrescente) : Message<Result<PaginaResultado<ApontamentoAlarme>, AvisosApontamentoAlarme>>;
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido
{
    using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme;

    public sealed record CadastrarApontamentoAlarmeResumido<TSensores>(IdentidadeDispositivo Solicitante, IdentidadeTrabalhoPorAplicacao TrabalhoPorAplicacao,
        ApontamentoAlarmeResumido ApontamentoAlarmeResumido) : Message<AvisosApontamentoAlarme>;

    public sealed record ObterTodasApontamentosAlarmeResumidoPorTrabalhoPorAplicacao(IdentidadeDispositivo Solicitante, IdentidadeTrabalhoPorAplicacao Identidade,
        int Inicio, int Quantidade, bool Decrescente) : Message<Result<PaginaResultado<ApontamentoAlarmeResumido>, AvisosApontamentoAlarme>>;
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme
{
    public sealed record ApontamentoAlarmeAlterada<TSensores>(ApontamentoAlarme ApontamentoAlarme);
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido
{
    public sealed record ApontamentoAlarmeResumidoAlterada<TSensores>(ApontamentoAlarmeResumido ApontamentoAlarmeResumido);
}
