/*
 * Holds alarm entries for display. `AlarmData` formats its timestamp as a dd/MM/yyyy date and an
 * HH:mm:ss time in invariant culture. A missing work session identity is replaced by a default
 * one.
 */
using System.Globalization;
using Solribex.Maquina.Mensagens.ModuloControlador.Alarmes.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;

namespace Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Utils;

public sealed record BibliotecaAlarme(string Nome, DateTime DataHora);

public sealed class AlarmData(IdentidadeAlarme identidadeAlarme, DateTime dataHora, bool alarmeResumido, IdentidadeSessaoDeTrabalho? identidadeSessaoDeTrabalho = null)
{
    public string Name => identidadeAlarme.Nome;
    public string Date => dataHora.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
    public string Time => dataHora.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
    /// <summary>
    /// A new default identity is created on each read while none was given.
    /// </summary>
    public IdentidadeSessaoDeTrabalho IdentidadeSessaoDeTrabalho => identidadeSessaoDeTrabalho ?? new();
    public DateTime DataHora => dataHora;
    public bool AlarmeResumido => alarmeResumido;
}
