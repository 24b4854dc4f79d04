/*
 * Lowers RpmMinima to RpmMaxima when a positive maximum is below it; a maximum of zero or less
 * leaves RpmMinima alone.
 */
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

public partial class ModeloApresentacaoTabelaDeDosesHidraulico
{
    private void AtualizarRpmMin()
    {
        if (RpmMaxima > 0 && RpmMinima > RpmMaxima)
        {
            RpmMinima = RpmMaxima;
        }
    }
}
