// Stand-in for the terminal registry server: device apps and controlling devices, stored and announced when they change; the spreader app's configurations.
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloFertilizacao.ConfiguracaoAplicativos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo.Eventos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;

namespace Solribex.Maquina.Cadastro;

public sealed partial class ServicoRegistro
{
    private readonly Dictionary<IdentidadeDispositivoAplicativo, DispositivoAplicativo> dispositivosAplicativo = [];
    private readonly Dictionary<IdentidadeDispositivoControlando, object> dispositivosControlando = [];
    private readonly Dictionary<IdentidadeDispositivo, DispositivoAplicandoFertil> dispositivosAplicando = [];

    private void RegistrarDispositivosAplicativo(Bus bus)
    {
        bus.RegisterHandler<ObterDispositivoAplicativo, Result<DispositivoAplicativo, AvisosDispositivoAplicativo>>(m =>
            Obter(dispositivosAplicativo, m.Identidade, AvisosDispositivoAplicativo.DispositivoAplicativoNaoEncontrado));
        bus.RegisterHandler<CadastrarOuAlterarDispositivoAplicativo, AvisosDispositivoAplicativo>(async (m, token) =>
        {
            lock (dispositivosAplicativo)
                dispositivosAplicativo[m.DispositivoAplicativo.Identidade] = m.DispositivoAplicativo;
            await bus.Publish(new DispositivoAplicativoAlterado(m.DispositivoAplicativo.Identidade.IdentidadeDispositivo, m.DispositivoAplicativo), token);
            return AvisosDispositivoAplicativo.Nenhum;
        });
        bus.RegisterHandler<ObterConfiguracaoAplicativo, Result<ConfiguracaoAplicativo, AvisosConfiguracaoAplicativo>>(m =>
            m.Identidade.IdentidadeAplicativo == FabricaIdentidadeAplicativo.Spreader
            && Enum.IsDefined((IdentidadeConfiguracaoAplicativoFertilizacao)m.Identidade.Valor)
                ? new Result<ConfiguracaoAplicativo, AvisosConfiguracaoAplicativo>(new ConfiguracaoAplicativo(m.Identidade,
                    ((IdentidadeConfiguracaoAplicativoFertilizacao)m.Identidade.Valor).ToString()), AvisosConfiguracaoAplicativo.Nenhum)
                : AvisosConfiguracaoAplicativo.ConfiguracaoAplicativoNaoEncontrada);
        bus.RegisterHandler<ObterDispositivoControlando, Result<object, AvisosDispositivoControlando>>(m =>
            Obter(dispositivosControlando, m.Identidade, AvisosDispositivoControlando.DispositivoControlandoNaoEncontrado));
        bus.RegisterHandler<CadastrarOuAlterarDispositivoControlando, AvisosDispositivoControlando>(async (m, token) =>
        {
            lock (dispositivosControlando)
                dispositivosControlando[m.Identidade] = m.DispositivoControlando;
            await bus.Publish(new DispositivoControlandoAlterado(m.Identidade, m.DispositivoControlando), token);
            return AvisosDispositivoControlando.Nenhum;
        });
        bus.RegisterHandler<ObterOuCadastrarDispositivoAplicando, Result<DispositivoAplicandoFertil, AvisosDispositivoAplicando>>(m =>
        {
            lock (dispositivosAplicando)
            {
                if (!dispositivosAplicando.TryGetValue(m.IdentidadeDispositivo, out var dispositivo))
                    dispositivosAplicando[m.IdentidadeDispositivo] = dispositivo = new DispositivoAplicandoFertil(m.IdentidadeDispositivo);
                return new Result<DispositivoAplicandoFertil, AvisosDispositivoAplicando>(dispositivo, AvisosDispositivoAplicando.Nenhum);
            }
        });
        bus.RegisterHandler<ObterTodosTrabalhos, List<Trabalho>>(_ =>
        {
            lock (trabalhos)
                return [.. trabalhos.Values.OrderBy(t => t.Identidade.Valor)];
        });
        bus.RegisterHandler<CadastrarTrabalho, IdentidadeTrabalho>(m =>
        {
            lock (trabalhos)
            {
                var identidade = new IdentidadeTrabalho(m.Solicitante, trabalhos.Count + 1);
                trabalhos[identidade] = new Trabalho(identidade, m.Nome, m.IdentidadeCliente);
                return identidade;
            }
        });
    }
}
