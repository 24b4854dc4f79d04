/*
 * Declares an empty sealed class with no members or state.
 */
namespace Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Utils;

public sealed class ServicoStatusEletronicaFertil;
