namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao;

public enum EnumDoseFertil : byte
{
    Dose1,
    Dose2,
    Dose3
}
