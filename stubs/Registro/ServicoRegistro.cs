// Stand-in for the terminal registry server: an in-memory store that answers the registry messages from what was stored.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Operadores;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Operadores.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Veiculos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Veiculos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Versionamento;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Versionamento.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;

namespace Solribex.Maquina.Cadastro;

public sealed partial class ServicoRegistro
{
    private readonly Dictionary<IdentidadeSessaoDoDispositivo, SessaoDoDispositivo> sessoes = [];
    private readonly Dictionary<IdentidadeTrabalho, Trabalho> trabalhos = [];
    private readonly Dictionary<IdentidadeTrabalhoPorAplicacao, TrabalhoPorAplicacao> trabalhosPorAplicacao = [];
    private readonly Dictionary<IdentidadeOperador, Operador> operadores = [];
    private readonly Dictionary<IdentidadeVeiculo, Veiculo> veiculos = [];
    private readonly Dictionary<IdentidadeCliente, Cliente> clientes = [];
    private SessaoDoDispositivo? sessaoAtual;

    public ServicoRegistro(Bus bus, NumeroSerieDoDispositivo? numeroSerie = null, Versao? versao = null)
    {
        bus.RegisterHandler<ObterNumeroSerieDoDispositivo, Result<NumeroSerieDoDispositivo, AvisosDispositivo>>(_ =>
            numeroSerie is null ? AvisosDispositivo.NumeroSerieNaoCadastrado : new Result<NumeroSerieDoDispositivo, AvisosDispositivo>(numeroSerie, AvisosDispositivo.Nenhum));
        bus.RegisterHandler<ObterVersao, Result<Versao, AvisosVersao>>(_ =>
            versao is null ? AvisosVersao.VersaoNaoCadastrada : new Result<Versao, AvisosVersao>(versao, AvisosVersao.Nenhum));
        RegistrarDispositivosAplicativo(bus);
        RegistrarInformacoesTrabalho(bus);
        RegistrarSessoesDeTrabalho(bus);
        bus.RegisterHandler<ObterSessaoDoDispositivo, Result<SessaoDoDispositivo, AvisosSessaoDoDispositivo>>(ObterSessao);
        bus.RegisterHandler<AlterarComandoSessaoDoDispositivo, AvisosSessaoDoDispositivo>(AlterarComando);
        bus.RegisterHandler<ObterTrabalho, Result<Trabalho, AvisosTrabalho>>(m =>
            Obter(trabalhos, m.Identidade, AvisosTrabalho.TrabalhoNaoEncontrado));
        bus.RegisterHandler<ObterTrabalhoPorAplicacao, Result<TrabalhoPorAplicacao, AvisosTrabalhoPorAplicacao>>(m =>
            Obter(trabalhosPorAplicacao, m.Identidade, AvisosTrabalhoPorAplicacao.TrabalhoPorAplicacaoNaoEncontrado));
        bus.RegisterHandler<CadastrarTrabalhoPorAplicacao, AvisosTrabalhoPorAplicacao>(m =>
            Guardar(trabalhosPorAplicacao, m.TrabalhoPorAplicacao.Identidade, m.TrabalhoPorAplicacao, false,
                AvisosTrabalhoPorAplicacao.Nenhum, AvisosTrabalhoPorAplicacao.TrabalhoPorAplicacaoJaCadastrado));
        bus.RegisterHandler<AlterarTrabalhoPorAplicacao, AvisosTrabalhoPorAplicacao>(m =>
            Guardar(trabalhosPorAplicacao, m.TrabalhoPorAplicacao.Identidade, m.TrabalhoPorAplicacao, true,
                AvisosTrabalhoPorAplicacao.Nenhum, AvisosTrabalhoPorAplicacao.TrabalhoPorAplicacaoNaoEncontrado));
        bus.RegisterHandler<ObterOperador, Result<Operador, AvisosOperador>>(m =>
            Obter(operadores, m.Identidade, AvisosOperador.OperadorNaoEncontrado));
        bus.RegisterHandler<ObterVeiculo, Result<Veiculo, AvisosVeiculo>>(m =>
            Obter(veiculos, m.Identidade, AvisosVeiculo.VeiculoNaoEncontrado));
        bus.RegisterHandler<ObterCliente, Result<Cliente, AvisosCliente>>(m =>
            m.Identidade is null ? AvisosCliente.ClienteNaoEncontrado : Obter(clientes, m.Identidade, AvisosCliente.ClienteNaoEncontrado));
    }

    public IdentidadeDispositivo IdentidadeDispositivo { get; } = new(1);

    public SessaoDoDispositivo AbrirSessaoDoDispositivo(Operador? operador = null, Veiculo? veiculo = null, Cliente? cliente = null)
    {
        lock (sessoes)
        {
            if (operador is not null)
                operadores[operador.Identidade] = operador;
            if (veiculo is not null)
                veiculos[veiculo.Identidade] = veiculo;
            if (cliente is not null)
                clientes[cliente.Identidade] = cliente;
            var identidade = new IdentidadeSessaoDoDispositivo(IdentidadeDispositivo, sessoes.Count + 1);
            var sessao = new SessaoDoDispositivo(identidade,
                new ConfiguracaoSessaoDoDispositivo { IdentidadeCliente = cliente?.Identidade },
                new ComandoSessaoDoDispositivo { IdentidadeOperador = operador?.Identidade, IdentidadeVeiculo = veiculo?.Identidade });
            sessoes[identidade] = sessao;
            sessaoAtual = sessao;
            return sessao;
        }
    }

    private Result<SessaoDoDispositivo, AvisosSessaoDoDispositivo> ObterSessao(ObterSessaoDoDispositivo consulta)
    {
        lock (sessoes)
        {
            var sessao = consulta.Identidade is null ? sessaoAtual : sessoes.GetValueOrDefault(consulta.Identidade);
            if (sessao is null)
                return AvisosSessaoDoDispositivo.SessaoDoDispositivoNaoEncontrada;
            return new Result<SessaoDoDispositivo, AvisosSessaoDoDispositivo>(
                new SessaoDoDispositivo(sessao.Identidade, sessao.Configuracao, sessao.Comando.Clone()), AvisosSessaoDoDispositivo.Nenhum);
        }
    }

    private AvisosSessaoDoDispositivo AlterarComando(AlterarComandoSessaoDoDispositivo comando)
    {
        lock (sessoes)
        {
            if (!sessoes.TryGetValue(comando.Identidade, out var sessao))
                return AvisosSessaoDoDispositivo.SessaoDoDispositivoNaoEncontrada;
            var alterada = new SessaoDoDispositivo(sessao.Identidade, sessao.Configuracao, comando.Comando.Clone());
            sessoes[sessao.Identidade] = alterada;
            if (sessaoAtual?.Identidade == sessao.Identidade)
                sessaoAtual = alterada;
            return AvisosSessaoDoDispositivo.Nenhum;
        }
    }

    private static Result<TValor, TAvisos> Obter<TChave, TValor, TAvisos>(Dictionary<TChave, TValor> tabela, TChave chave, TAvisos naoEncontrado)
        where TChave : notnull
        where TAvisos : struct, Enum
    {
        lock (tabela)
            return tabela.TryGetValue(chave, out var valor) ? new Result<TValor, TAvisos>(valor, default) : naoEncontrado;
    }

    private static TAvisos Guardar<TChave, TValor, TAvisos>(Dictionary<TChave, TValor> tabela, TChave chave, TValor valor, bool deveExistir,
        TAvisos sucesso, TAvisos falha)
        where TChave : notnull
    {
        lock (tabela)
        {
            if (tabela.ContainsKey(chave) != deveExistir)
                return falha;
            tabela[chave] = valor;
            return sucesso;
        }
    }
}
