/*
 * Orders float pairs by first item, then by second item, treating items within 0.0001 as equal, so
 * pairs that are close on both items compare as 0.
 */
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils;

public class RangeComparer : IComparer<(float, float)>
{
    public int Compare((float, float) x, (float, float) y)
    {
        // Comparar los valores de forma flexible
        if (Math.Abs(x.Item1 - y.Item1) < 0.0001f && Math.Abs(x.Item2 - y.Item2) < 0.0001f)
            return 0;

        if ((x.Item1 < y.Item1) || (Math.Abs(x.Item1 - y.Item1) < 0.0001f && x.Item2 < y.Item2))
            return -1;

        return 1;
    }
}
