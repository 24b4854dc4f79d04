/*
 * Makes sure a Fertil job-per-application record exists for a job on the current device, using
 * queries and a register command sent over the bus. It reads the device session and then looks up
 * the job under an identity that joins the job with the Fertil application type. It registers a
 * new record only when that lookup finds nothing. It returns true only when registration comes
 * back with no notice.
 */
using System;
using System.Threading.Tasks;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Mathematics.Model.TimeDate;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Alarmes.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Indicadores.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.Sensores.Dados;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils;

public class ServicoDispositivoFertil
{
    private readonly Bus bus;

    public ServicoDispositivoFertil(Bus bus)
    {
        this.bus = bus;
    }


    public async Task<bool> CriarTrabalhoPorAplicacao(IdentidadeTrabalho identidadeTrabalho)
    {
        var consultaSessao = await bus.Send(new ObterSessaoDoDispositivo()).WithSync();

        // Without a session there is no device or client identity to register under, so the method
        // stops here.
        if (!consultaSessao.TryGetValue(out var sessaoDoDispositivo, out var _))
            return false;

        var consultaIdentidadeTrabalhoPorAplicacao =
            new IdentidadeTrabalhoPorAplicacao(identidadeTrabalho, FabricaIdentidadeTipoAplicacao.Fertil);

        var consultaTrabalhoPorAplicacao = await bus.Send(
            new ObterTrabalhoPorAplicacao(
                sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                consultaIdentidadeTrabalhoPorAplicacao)).WithSync();

        // An existing record is left as is and reported as false, the same result as a failure.
        if (!consultaTrabalhoPorAplicacao.TryGetValue(out var _, out var _))
        {
            // The new record starts empty: blank serialized info and empty sensor, alarm and
            // indicator collections, with a period from local time now to two days later.
            var trabalhoAplicacao = new TrabalhoPorAplicacao(
                consultaIdentidadeTrabalhoPorAplicacao,
                sessaoDoDispositivo.Configuracao.IdentidadeCliente,
                new InformacaoSerializada(),
                new InformacaoSerializada(),
                CoarseSolribexEpochDateTime.FromDateTime(DateTime.Now),
                CoarseSolribexEpochDateTime.FromDateTime(DateTime.Now.AddDays(2)),
                new ColecaoMetaSensor(),
                new ColecaoMetaAlarme(),
                new ColecaoMetaIndicador(),
                new ColecaoMetaSensor(),
                new ColecaoMetaAlarme(),
                new ColecaoMetaIndicador());

            var cadastroTrabalho = new CadastrarTrabalhoPorAplicacao(
                sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                trabalhoAplicacao);

            var avisoCadastroTrabalho =
                await bus.Send(cadastroTrabalho).WithSync();

            // Nenhum means no notice; any other value gives false.
            return avisoCadastroTrabalho == AvisosTrabalhoPorAplicacao.Nenhum;
        }

        return false;
    }
}
