/*
 * Holds the port name passed to the constructor and exposes it read-only as NomePorta, without
 * validation.
 */
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.DependencyInversion;

public sealed class ConfiguracaoTemporariaDefault :
    ConfiguracaoTemporaria
{
    public ConfiguracaoTemporariaDefault(string porta)
    {
        NomePorta = porta;
    }

    public string NomePorta { get; }
}
