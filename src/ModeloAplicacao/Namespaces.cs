/*
 * Declares an empty internal static class in each of these namespaces. Each namespace then holds
 * at least one type, so using directives that name it compile.
 */
namespace Solribex.Maquina.Controladores.Mensagens.Fertil.Dados
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Controladores.Mensagens.Fertil.DispositivosAplicando
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Controladores.Mensagens.Fertil.Eventos
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Controladores.Mensagens.Fertil.Telas
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.InicializacaoDados
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGerais
{
    internal static class Marcador;
}

namespace Solribex.Maquina.Controladores.Mensagens.Fertil.TelasGeraisConfiguracao
{
    internal static class Marcador;
}
