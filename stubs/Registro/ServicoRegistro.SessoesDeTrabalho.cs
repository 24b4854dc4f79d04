// Stand-in for the terminal registry server: stores work sessions and alarm notes per job per application and announces each new note.
using System.Reflection;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;

namespace Solribex.Maquina.Cadastro;

public sealed partial class ServicoRegistro
{
    private readonly Dictionary<IdentidadeTrabalhoPorAplicacao, List<SessaoDeTrabalho>> sessoesDeTrabalho = [];
    private readonly Dictionary<IdentidadeTrabalhoPorAplicacao, List<ApontamentoAlarme>> apontamentosAlarme = [];
    private readonly Dictionary<IdentidadeTrabalhoPorAplicacao, List<ApontamentoAlarmeResumido>> apontamentosAlarmeResumido = [];

    private void RegistrarSessoesDeTrabalho(Bus bus)
    {
        bus.RegisterHandler<CadastrarSessaoDeTrabalho, AvisosSessaoDeTrabalho>(m =>
        {
            Acrescentar(sessoesDeTrabalho, m.TrabalhoPorAplicacao, m.SessaoDeTrabalho);
            return AvisosSessaoDeTrabalho.Nenhum;
        });
        bus.RegisterHandler<ObterTodasSessoesDeTrabalhoPorTrabalhoPorAplicacao, Result<PaginaResultado<SessaoDeTrabalho>, AvisosSessaoDeTrabalho>>(m =>
            new(m.Identidade is { } identidade ? Paginar(sessoesDeTrabalho, identidade, m.Inicio, m.Quantidade, m.Decrescente)
                : SessoesDoTrabalho(m.TrabalhoPorAplicacao?.IdTrabalho), AvisosSessaoDeTrabalho.Nenhum));
        bus.RegisterGenericHandler(typeof(CadastrarApontamentoAlarme<>), (m, ct) => Apontar(nameof(ApontarAlarme), bus, m, ct));
        bus.RegisterGenericHandler(typeof(CadastrarApontamentoAlarmeResumido<>), (m, ct) => Apontar(nameof(ApontarAlarmeResumido), bus, m, ct));
        bus.RegisterHandler<ObterTodasApontamentosAlarmePorTrabalhoPorAplicacao, Result<PaginaResultado<ApontamentoAlarme>, AvisosApontamentoAlarme>>(m =>
            new(Paginar(apontamentosAlarme, m.Identidade, m.Inicio, m.Quantidade, m.Decrescente), AvisosApontamentoAlarme.Nenhum));
        bus.RegisterHandler<ObterTodasApontamentosAlarmeResumidoPorTrabalhoPorAplicacao, Result<PaginaResultado<ApontamentoAlarmeResumido>, AvisosApontamentoAlarme>>(m =>
            new(Paginar(apontamentosAlarmeResumido, m.Identidade, m.Inicio, m.Quantidade, m.Decrescente), AvisosApontamentoAlarme.Nenhum));
    }

    private Task<object?> Apontar(string metodo, Bus bus, object mensagem, CancellationToken cancellationToken) =>
        (Task<object?>)GetType().GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Instance)!
            .MakeGenericMethod(mensagem.GetType().GetGenericArguments()).Invoke(this, [bus, mensagem, cancellationToken])!;

    private async Task<object?> ApontarAlarme<TSensores>(Bus bus, CadastrarApontamentoAlarme<TSensores> mensagem, CancellationToken cancellationToken)
    {
        Acrescentar(apontamentosAlarme, mensagem.TrabalhoPorAplicacao, mensagem.ApontamentoAlarme);
        await bus.Publish(new ApontamentoAlarmeAlterada<TSensores>(mensagem.ApontamentoAlarme), cancellationToken).ConfigureAwait(false);
        return AvisosApontamentoAlarme.Nenhum;
    }

    private async Task<object?> ApontarAlarmeResumido<TSensores>(Bus bus, CadastrarApontamentoAlarmeResumido<TSensores> mensagem, CancellationToken cancellationToken)
    {
        Acrescentar(apontamentosAlarmeResumido, mensagem.TrabalhoPorAplicacao, mensagem.ApontamentoAlarmeResumido);
        await bus.Publish(new ApontamentoAlarmeResumidoAlterada<TSensores>(mensagem.ApontamentoAlarmeResumido), cancellationToken).ConfigureAwait(false);
        return AvisosApontamentoAlarme.Nenhum;
    }

    private static void Acrescentar<T>(Dictionary<IdentidadeTrabalhoPorAplicacao, List<T>> tabela, IdentidadeTrabalhoPorAplicacao chave, T item)
    {
        lock (tabela)
        {
            if (!tabela.TryGetValue(chave, out var itens))
                tabela[chave] = itens = [];
            itens.Add(item);
        }
    }

    private PaginaResultado<SessaoDeTrabalho> SessoesDoTrabalho(IdentidadeTrabalho? trabalho)
    {
        lock (sessoesDeTrabalho)
            return new([.. sessoesDeTrabalho.Where(s => s.Key.IdentidadeTrabalho == trabalho).SelectMany(s => s.Value)]);
    }

    private static PaginaResultado<T> Paginar<T>(Dictionary<IdentidadeTrabalhoPorAplicacao, List<T>> tabela, IdentidadeTrabalhoPorAplicacao chave, int inicio,
        int quantidade, bool decrescente)
    {
        lock (tabela)
        {
            var itens = tabela.GetValueOrDefault(chave) ?? [];
            return new PaginaResultado<T>([.. (decrescente ? Enumerable.Reverse(itens) : itens).Skip(inicio).Take(quantidade)]);
        }
    }
}
