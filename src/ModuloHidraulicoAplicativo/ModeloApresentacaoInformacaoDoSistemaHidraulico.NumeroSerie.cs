/*
 * Asks the bus for the device serial number and copies its NumeroSerie into NumeroSerieDispositivo
 * only when a value arrives with AvisosDispositivo.Nenhum.
 */
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Versionamento;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

public partial class ModeloApresentacaoInformacaoDoSistemaHidraulico
{
    /// <summary>
    /// Being async void, it cannot be awaited, so the property may change after the caller returns.
    /// </summary>
    async void GetNumeroDeSerieDispositivo()
    {
        var nroSerieResult = await bus.Send(new ObterNumeroSerieDoDispositivo()).WithSync();
        if (nroSerieResult.TryGetValue(out numeroSerieDispositivo, out var avisos) && avisos == AvisosDispositivo.Nenhum)
        {
            NumeroSerieDispositivo = numeroSerieDispositivo.NumeroSerie;
        }
    }
}
