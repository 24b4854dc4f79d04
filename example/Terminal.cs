/*
 * Provides a console front end that drives presentation models through reflection. A reader thread
 * queues input lines, and `Executar` consumes them on the thread that owns the single-thread
 * context. While no line is waiting, it pumps that context so posted work keeps running. If a
 * dialog question is pending, the next line answers it instead of being parsed as a command.
 * Commands post their effect to the context, then settle it for up to 300 ms and print the top
 * screen.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Windows.Input;
using Solribex.Infraestrutura.Dependency;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Threading;

namespace Fertil.Example;

/// <summary>
/// Writes each message to the output. A plain notice returns Ok without reading. For a question,
/// "s", "sim", "y" or "yes" in any case give Yes, and any other reply, including an empty one,
/// gives No.
/// </summary>
public sealed class DialogoConsole(Func<Task<string>> lerLinha, TextWriter saida) : MessageDialog
{
    protected override async Task<MessageDialogResult> Show(string? title, string message, EventLevel level, bool question)
    {
        saida.WriteLine($"[{level}] {title}: {message}");
        if (!question)
            return MessageDialogResult.Ok;
        saida.WriteLine("(s/n)?");
        var resposta = (await lerLinha()).Trim().ToLowerInvariant();
        return resposta is "s" or "sim" or "y" or "yes" ? MessageDialogResult.Yes : MessageDialogResult.No;
    }
}

public sealed class Terminal(Container container, NavigationController navegacao, SingleThreadSynchronizationContext contexto, TextWriter saida)
{
    /// <summary>
    /// Filled by `Receber` from the reader thread and emptied by `Executar`.
    /// </summary>
    private readonly BlockingCollection<string> linhas = [];
    private TaskCompletionSource<string>? pergunta;

    /// <summary>
    /// Replaces any pending question. The returned task completes with the next line that
    /// `Executar` takes.
    /// </summary>
    public Task<string> LerLinha()
    {
        pergunta = new TaskCompletionSource<string>();
        return pergunta.Task;
    }

    public void Receber(string linha) => linhas.Add(linha);

    public void Encerrar() => linhas.CompleteAdding();

    public void Executar()
    {
        Assentar();
        Mostrar();
        // The loop ends once `Encerrar` has been called and every queued line has been taken.
        while (!linhas.IsCompleted)
        {
            // The 20 ms wait keeps the loop responsive. With no line, `Pump(TimeSpan.Zero)` runs
            // whatever is already queued on the context.
            if (!linhas.TryTake(out var linha, 20))
            {
                contexto.Pump(TimeSpan.Zero);
                continue;
            }
            if (pergunta is { } pendente)
            {
                // The field is cleared before `SetResult`, so a new question raised by the
                // continuation is not wiped out.
                pergunta = null;
                pendente.SetResult(linha);
                Assentar();
                continue;
            }
            // The split keeps at most three parts, so in "set Nome um valor" the value stays "um
            // valor".
            var partes = linha.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (partes.Length == 0)
                continue;
            if (partes[0] == "quit")
                return;
            try
            {
                // Only errors raised while the command is parsed and posted are caught here.
                // Actions posted to the context fail later, outside this block.
                Comando(partes);
            }
            catch (Exception erro)
            {
                saida.WriteLine($"erro: {erro.GetBaseException().Message}");
            }
        }
    }

    private void Comando(string[] partes)
    {
        // `Top` is read once. Guarded cases need a screen and enough parts, and otherwise fall to
        // the help text.
        var topo = navegacao.Top;
        switch (partes[0])
        {
            case "show":
                Mostrar();
                return;
            case "press" when topo is not null && partes.Length > 1:
                // Reads a property of that name from the screen, casts it to `ICommand` and
                // executes it with a null parameter.
                var comando = (ICommand?)topo.GetType().GetProperty(partes[1])?.GetValue(topo) ?? throw new ArgumentException($"sem comando {partes[1]}");
                contexto.Post(_ => comando.Execute(null), null);
                break;
            case "set" when topo is not null && partes.Length > 2:
                // A dotted path such as "Config.Dose" walks every segment but the last, then sets
                // the last one on the object reached.
                var caminho = partes[1].Split('.');
                object alvo = topo;
                foreach (var nome in caminho[..^1])
                    alvo = alvo.GetType().GetProperty(nome)?.GetValue(alvo) ?? throw new ArgumentException($"sem propriedade {nome}");
                var propriedade = alvo.GetType().GetProperty(caminho[^1]) ?? throw new ArgumentException($"sem propriedade {partes[1]}");
                // A nullable property is converted to its underlying type. The value is tried as
                // an enum name, then as `IConvertible` in invariant culture, then through a
                // single-float constructor, and last through a constructor taking the string. For
                // example, "12.5" for a type with a float constructor becomes `new T(12.5f)`.
                var tipo = Nullable.GetUnderlyingType(propriedade.PropertyType) ?? propriedade.PropertyType;
                object valor = tipo.IsEnum ? Enum.Parse(tipo, partes[2])
                    : typeof(IConvertible).IsAssignableFrom(tipo) ? Convert.ChangeType(partes[2], tipo, System.Globalization.CultureInfo.InvariantCulture)
                    : tipo.GetConstructor([typeof(float)]) is { } construtor ? construtor.Invoke([float.Parse(partes[2], System.Globalization.CultureInfo.InvariantCulture)])
                    : Activator.CreateInstance(tipo, partes[2])!;
                // The value is converted now, but the assignment runs later on the context.
                contexto.Post(_ => propriedade.SetValue(alvo, valor), null);
                break;
            case "call" when topo is not null && partes.Length > 1:
                // Only public methods that take no parameters are found.
                var metodo = topo.GetType().GetMethod(partes[1], Type.EmptyTypes) ?? throw new ArgumentException($"sem método {partes[1]}");
                contexto.Post(_ => metodo.Invoke(topo, null), null);
                break;
            case "open" when partes.Length > 1:
                // Matches by simple type name and takes the first registered type found.
                var modelo = container.Tipos.FirstOrDefault(t => t.Name == partes[1]) ?? throw new ArgumentException($"sem tela {partes[1]}");
                Abrir(modelo);
                break;
            case "back" when topo is not null:
                contexto.Post(_ => navegacao.PopAsync(topo), null);
                break;
            default:
                saida.WriteLine("show | press NOME | set NOME VALOR | call NOME | open TIPO | back | quit");
                return;
        }
        // The help case returned earlier and skips this settle and redraw.
        Assentar();
        Mostrar();
    }

    private void Abrir(Type tipoModelo)
    {
        var baseModelo = tipoModelo;
        // Walks up the base types to `PresentationModelBase<,>`. A type without that base ends in
        // an exception that `Executar` prints.
        while (baseModelo!.GetGenericArguments().Length != 2 || baseModelo.GetGenericTypeDefinition() != typeof(PresentationModelBase<,>))
            baseModelo = baseModelo.BaseType;
        var tipoEntrada = baseModelo.GetGenericArguments()[0];
        var modelo = container.Resolve(tipoModelo);
        var entrada = Entrada(tipoEntrada);
        // Closes `RunAsync` over both generic arguments of the base, so it gets the input type the
        // model expects.
        var executar = typeof(NavigationController).GetMethod(nameof(NavigationController.RunAsync))!.MakeGenericMethod(baseModelo.GetGenericArguments());
        contexto.Post(_ => executar.Invoke(navegacao, [modelo, entrada]), null);
    }

    /// <summary>
    /// Returns `Void.Value`, the current device session, or its work identity, depending on the
    /// input type. Any other type gets a default value if it is a value type, and null otherwise.
    /// If the session lookup fails, both session-based answers are null.
    /// </summary>
    private object? Entrada(Type tipo)
    {
        if (tipo == typeof(Solribex.Void))
            return Solribex.Void.Value;
        var sessao = contexto.Run(() => container.Resolve<Solribex.Framework.Aplicacao.Messaging.Bus>()
            .Send(new Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.ObterSessaoDoDispositivo()));
        sessao.TryGetValue(out var sessaoDoDispositivo, out _);
        if (tipo == typeof(SessaoDoDispositivo))
            return sessaoDoDispositivo;
        if (tipo == typeof(IdentidadeTrabalho))
            return sessaoDoDispositivo?.Comando.IdentidadeTrabalho;
        return tipo.IsValueType ? Activator.CreateInstance(tipo) : null;
    }

    private void Assentar() => contexto.Settle(TimeSpan.FromMilliseconds(300));

    public void Mostrar()
    {
        var topo = navegacao.Top;
        if (topo is null)
        {
            saida.WriteLine("(nenhuma tela)");
            return;
        }
        saida.WriteLine($"== {topo.GetType().Name}");
        var comandos = new List<string>();
        // Lists only properties without indexers, in alphabetical order. Command properties are
        // collected by name instead of being printed.
        foreach (var propriedade in topo.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0).OrderBy(p => p.Name))
        {
            if (typeof(ICommand).IsAssignableFrom(propriedade.PropertyType))
            {
                comandos.Add(propriedade.Name);
                continue;
            }
            object? valor;
            try
            {
                valor = propriedade.GetValue(topo);
            }
            catch (Exception erro)
            {
                // A getter that throws is shown as its exception type, so one bad property does
                // not stop the listing.
                valor = $"<{erro.GetBaseException().GetType().Name}>";
            }
            saida.WriteLine($"  {propriedade.Name} = {Formatar(valor)}");
        }
        saida.WriteLine($"  comandos: {string.Join(", ", comandos)}");
    }

    private static string Formatar(object? valor) => Formatar(valor, 0);

    /// <summary>
    /// The string case comes before the `IEnumerable` case because a string is also enumerable.
    /// Lists show at most 10 items. Objects from `Solribex.Maquina` namespaces, other than
    /// presentation models, are expanded into Name=value pairs at levels 0 and 1 only. For example,
    /// a list of such records expands each item, but the items' own properties at level 2 fall back
    /// to `ToString`.
    /// </summary>
    private static string Formatar(object? valor, int nivel) => valor switch
    {
        null => "null",
        string texto => $"\"{texto}\"",
        Enum => valor.ToString()!,
        IEnumerable itens => $"[{string.Join(", ", itens.Cast<object?>().Take(10).Select(item => Formatar(item, nivel + 1)))}]",
        _ when nivel < 2 && valor.GetType().Namespace?.StartsWith("Solribex.Maquina") == true && valor is not PresentationModel =>
            $"{{{string.Join(", ", valor.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0 && !typeof(ICommand).IsAssignableFrom(p.PropertyType))
                .Select(p => $"{p.Name}={Formatar(p.GetValue(valor), nivel + 1)}"))}}}",
        _ => valor.ToString() ?? ""
    };
}
