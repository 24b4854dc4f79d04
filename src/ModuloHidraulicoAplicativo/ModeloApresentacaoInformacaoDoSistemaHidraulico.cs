/*
 * Presentation model for a system information view that exposes the device's serial number, a
 * combined version string and a counter of successful version loads. The constructor starts the
 * version lookup over the bus without awaiting it. The properties are therefore filled later, and
 * they announce the change through property notifications.
 */
using System.Diagnostics;
using System.Text;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Dispositivos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Versionamento;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Versionamento.Dados;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

public partial class ModeloApresentacaoInformacaoDoSistemaHidraulico : PresentationModelBase<Void, Void>
{
    readonly Bus bus;
    NumeroSerieDoDispositivo numeroSerieDispositivo;
    Versao versionInfo;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] int numVersao;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] string numeroSerieDispositivoTexto = string.Empty;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] string versionInfoTexto = string.Empty;
    public ModeloApresentacaoInformacaoDoSistemaHidraulico(Bus bus)
    {
        // Must be assigned before GetInformacaoVersao, which sends through it.
        this.bus = bus;
        GetNumeroDeSerieDispositivo();
        GetInformacaoVersao();
    }
    

    public string NumeroSerieDispositivo
    {
        get => numeroSerieDispositivoTexto;
        private set
        {
            if (string.Equals(numeroSerieDispositivoTexto, value, StringComparison.Ordinal)) return;
            numeroSerieDispositivoTexto = value;
            OnPropertyChanged(nameof(NumeroSerieDispositivo));
        }
    }

    public string VersionInfo
    {
        get => versionInfoTexto;
        private set
        {
            if (string.Equals(versionInfoTexto, value, StringComparison.Ordinal)) return;
            versionInfoTexto = value;
            OnPropertyChanged(nameof(VersionInfo));
        }
    }

    public int NumVersao
    {
        get => numVersao;
        private set
        {
            if (numVersao == value) return;
            numVersao = value;
            OnPropertyChanged(nameof(NumVersao));
        }
    }

    protected override Task OnRunFinishing()
        => Task.CompletedTask;

    protected override Task OnRunStarting(Void input)
        => Task.CompletedTask;


    /// <summary>
    /// Because this is async void and started from the constructor, it returns at its first await,
    /// and the constructor completes before the version result is applied.
    /// </summary>
    async void GetInformacaoVersao()
    {
        var nroVersaoResult = await bus.Send<Result<Versao, AvisosVersao>>(new ObterVersao(IdentidadeDispositivo.Nenhum)).WithSync();
        // The result is accepted only when it holds a value, no warning and a non-null Versao.
        // Otherwise every property stays unchanged.
        if (nroVersaoResult.TryGetValue(out versionInfo, out var avisos)
            && avisos == AvisosVersao.Nenhum
            && versionInfo is not null)
        {
            // Goes from 0 to 1 on the single call made by the constructor, marking that version
            // data arrived.
            NumVersao++;
            var sb = new StringBuilder();
            // Builds "<assembly version> <UltimaAtualizacao>". If the assembly has no version,
            // nothing is appended for it, which leaves a leading space.
            sb.Append(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString());
            sb.Append(' ');
            sb.Append(versionInfo.UltimaAtualizacao);
            VersionInfo = sb.ToString();
        }
    }
}
