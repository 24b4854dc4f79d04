/*
 * Turns on the analog position sensor for a requesting device by sending
 * AlterarSensorPosicaoAnalogico over the bus with the on flag set. It returns true only when the
 * reply is AvisosComponenteSimulado.Nenhum; any other warning gives false.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloSimulado;
using IdentidadeDispositivo = Solribex.Dominio.Mensagens.ModuloCapacidade.Dados.IdentidadeDispositivo;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.InicializacaoDados;

public class ComunicacaoSensorAnalogico
{
    private readonly Bus bus;

    public ComunicacaoSensorAnalogico(Bus bus)
    {
        this.bus = bus;
    }

    public async Task<bool> LigarSensorPosicaoAnalogicoPorCompleto(IdentidadeDispositivo solicitante)
    {
        var aviso = await bus.Send(new AlterarSensorPosicaoAnalogico(solicitante, true)).WithSync();
        return aviso == AvisosComponenteSimulado.Nenhum;
    }
}
