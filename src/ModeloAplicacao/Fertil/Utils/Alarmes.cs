using Solribex.Maquina.Mensagens.ModuloControlador.Alarmes.Dados;

namespace Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Utils;

public sealed record BibliotecaAlarme(string Nome, DateTime DataHora);

public sealed class AlarmData(IdentidadeAlarme identidadeAlarme, DateTime dataHora, bool alarmeResumido)
{
    public string Name => identidadeAlarme.Nome;
    public DateTime DataHora => dataHora;
    public bool AlarmeResumido => alarmeResumido;
}
