/*
 * Command kinds paired with ICommand values in a run's input list.
 */
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils
{
    public enum TypeOfCommand
    {
        Inicializar,
        AlterarStatus,
        AlterarCorteSecao,
        AlterarStatusSecao
    }
}
