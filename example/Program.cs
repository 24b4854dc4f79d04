/*
 * Starts the example: picks the port from the first argument, composes the graph and creates the
 * terminal. It posts the startup to the single-thread context, feeds stdin lines from a background
 * thread, and runs the terminal loop on the main thread.
 */
using Fertil.Example;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil;

var porta = args.Length > 0 ? args[0] : "/dev/ttyFertil0";
Terminal? terminal = null;
var composicao = new Composicao(porta, new DialogoConsole(() => terminal!.LerLinha(), Console.Out));
terminal = new Terminal(composicao.Container, composicao.Navegacao, composicao.Contexto, Console.Out);
var startup = composicao.Container.Resolve<AplicativoFertilStartup>();
// The startup only runs once `Executar` pumps the context.
composicao.Contexto.Post(_ => startup.Iniciar(CancellationToken.None), null);
new Thread(() =>
{
    while (Console.ReadLine() is { } linha)
        terminal.Receber(linha);
    // End of input completes the queue so `Executar` can finish.
    terminal.Encerrar();
}) { IsBackground = true }.Start();
terminal.Executar();
