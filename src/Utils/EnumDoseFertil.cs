/*
 * Byte-backed enum of three fertilizer doses, valued 0 to 2.
 */
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils;

public enum EnumDoseFertil : byte
{
    Dose1,
    Dose2,
    Dose3
}
