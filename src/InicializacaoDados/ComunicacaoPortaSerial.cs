/*
 * Lists serial ports, opens and closes a serial link to the device electronics through bus
 * commands, and waits until a control board (TRC) with a chosen identity is reported. Connect and
 * disconnect share the conectado flag, which lets repeated connects return early.
 * AguardarEletronica turns a configuration value into the wanted identity and polls for it once
 * per second through AguardarTrcControle. If none appears, ReconfigurarTrcControle assigns that
 * identity to the first reported board and the polling runs again.
 */
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Aplicacao.ServiceLocators;
using Solribex.Framework.Infraestrutura;
using Solribex.Framework.Infraestrutura.Native;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.InicializacaoDados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Maquina.Embarcado.Microcontroladores.Mensagens.ModuloTrc.Controle;
using Solribex.Maquina.Embarcado.Microcontroladores.Mensagens.ModuloTrc.Controle.Dados;
using Solribex.Presentation.View;
using IdentidadeDispositivo = Solribex.Dominio.Mensagens.ModuloCapacidade.Dados.IdentidadeDispositivo;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.InicializacaoDados;

public class ComunicacaoPortaSerial
{
    private readonly SerialPortFactory serialPortFactory;
    private readonly Bus bus;

    /// <summary>
    /// Set only by a successful connect and cleared only by a successful disconnect; while true,
    /// ConectarPortaSerial returns true without sending anything.
    /// </summary>
    private bool conectado;

    public ComunicacaoPortaSerial(Bus bus, MessageDialog messageDialog, SerialPortFactory serialPortFactory)
    {
        this.bus = bus;
        this.serialPortFactory = serialPortFactory;

    }

    /// <summary>
    /// Completes synchronously and returns a new list filled from the factory's port names.
    /// </summary>
    public Task<List<string>> AtualizarPortaSerial()
    {
        List<string> portasDisponiveis = new();
        portasDisponiveis.AddRange(serialPortFactory.GetPortNames());
        return Task.FromResult(portasDisponiveis);
    }
    /// <summary>
    /// Any exception during the bus send is caught and reported as false, and conectado keeps its
    /// previous value.
    /// </summary>
    public async Task<bool> ConectarPortaSerial(IdentidadeDispositivo solicitante,string porta,uint baundrate = 115200)
    {
        if(conectado)
            return true;

        try
        {
            // create a connection
            var createConnectionMessage = await bus.Send(new ConectarRedeEletronica(
                solicitante, new RedeDispositivo(RedeDispositivo.Tipo.Serial),
                porta, baundrate, true)).WithSync();
            // Only the Sucesso notice counts as connected; any other reply stores false.
            conectado = createConnectionMessage == AvisosSessaoDoDispositivo.Sucesso;
            return conectado;
        }
        catch
        {
            return false;
        }
    }

 
    /// <summary>
    /// This method does not read the conectado flag and does not catch exceptions, so a failed send
    /// propagates to the caller.
    /// </summary>
    public async Task<bool> DesconectarPortaSerial(IdentidadeDispositivo solicitante)
    {

        var disconnectMessage = await bus.Send(new DesconectarRedeEletronica(
            solicitante, new RedeDispositivo(RedeDispositivo.Tipo.Serial))).WithSync();
        if (disconnectMessage == AvisosSessaoDoDispositivo.Sucesso)
        {
            conectado = false;
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Configuration value 2 selects Espelho, 1 selects Rubi, and any other value, such as 0, keeps
    /// Principal.
    /// </summary>
    public async Task<bool> AguardarEletronica(
        IdentidadeDispositivo solicitante,
        IdentidadeConfiguracaoAplicativo configuracaoPadrao,
        int seconds = 10,
        bool reconfigurar = true)
    {
        IdentidadeTrcControle trc = new (IdentidadeTrcControle.Tipo.Principal);
        if(configuracaoPadrao.Valor == 2) // usa o Val_IdentidadeTrcControle_Espelho
            trc = new (IdentidadeTrcControle.Tipo.Espelho);
        else if (configuracaoPadrao.Valor == 1) // usa o Val_IdentidadeTrcControle_Rubi
            trc = new (IdentidadeTrcControle.Tipo.Rubi);
        
        var trcControle = await AguardarTrcControle(solicitante,trc,seconds).WithSync();
        if(trcControle == null && reconfigurar)
        {
            // reconfigura o TRC e aguarda novamente
            bool trcsConfigurados = await ReconfigurarTrcControle(solicitante,trc,10).WithSync();
            if(!trcsConfigurados)
                return false;
            trcControle = await AguardarTrcControle(solicitante,trc,seconds).WithSync();
        }
        return trcControle != null;

    }

    /// <summary>
    /// seconds is really an attempt count, and each miss is followed by a one-second delay. A value
    /// of zero or less returns null without querying, and a failed query result counts as a miss.
    /// </summary>
    public async Task<TrcControle?> AguardarTrcControle(IdentidadeDispositivo solicitante, IdentidadeTrcControle identidadeTrcControle, int seconds = 10)
    {
        ObterTodasTrcControle comandoCarregamento = new (solicitante);
        for(int i = 0; i<seconds; i++)
        {
            var result = await bus.Send(comandoCarregamento).WithSync();
            if(result.TryGetValue(out var trcControles, out var _))
            {
                foreach(var trc in trcControles)
                {
                    if(trc.IdentidadeTrcControle == identidadeTrcControle)
                        return trc;
                }
            }
            // The delay also runs after the last attempt, so a full miss takes about seconds × 1
            // s.
            await Task.Delay(1000).WithSync();
        }
        return null;
    }

     /// <summary>
     /// Waits one second before each query, so the first check happens only after a delay. A failed
     /// query or an empty list moves on to the next attempt.
     /// </summary>
     public async Task<bool> ReconfigurarTrcControle(IdentidadeDispositivo solicitante, IdentidadeTrcControle identidadeTrcControle, int seconds = 10)
    {
        ObterTodasTrcControle comandoCarregamento = new (solicitante);
        for(int i = 0; i<seconds; i++)
        {
            await Task.Delay(1000).WithSync();
            var result = await bus.Send(comandoCarregamento).WithSync();
            if (!result.TryGetValue(out var trcControles, out var _))
                continue;
            // Only the first board in the list is examined, even when several are reported.
            if (trcControles.TryGetFirst(out var trc))
            {
                // o TRC conectado já tem a identidade desejada
                if (trc.IdentidadeTrcControle == identidadeTrcControle)
                    return true;

                // Changes the reported board's configuration object in place and sends it back
                // with the new identity.
                trc.Configuracao.Identidade = identidadeTrcControle;
                var comandoConfiguracao = new ConfigurarTrcControle(solicitante, trc.IdentidadeMicrocontrolador, trc.Configuracao);

                var resultadoComandoConfiguracao = await bus.Send(comandoConfiguracao).WithSync();
                // A reply other than Sucesso is not final, because the loop queries and tries
                // again until its attempts run out.
                if (resultadoComandoConfiguracao == AvisosTrcControle.Sucesso)
                    return true;
            }
        }
        return false;
    }
}
