/*
 * Contract that exposes only a read-only port name string.
 */
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.DependencyInversion;

public interface ConfiguracaoTemporaria
{
    string NomePorta { get; }
}
