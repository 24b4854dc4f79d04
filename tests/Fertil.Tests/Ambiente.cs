/*
 * Builds a fully composed Fertil application for tests and drives it from the test thread. The
 * constructor wires a Composicao around a test serial port and a recording dialog, then starts the
 * application. Every later step goes through Executar: it posts work to the composition's context
 * and settles it, so screens, commands and bus calls all run on that context. Helpers built on
 * Executar open screens, press commands, run bus queries and poll for asynchronous results. The
 * current screen is always read from the top of the navigation stack.
 */
using System.Windows.Input;
using Fertil.Example;
using Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarTrabalho;
using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.ConfiguracaoAplicativo;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Fertil.Tests;

/// <summary>
/// Stands in for user dialogs. Each call is recorded as "title: message" and answered with Ok
/// without showing anything, so any question takes its Ok branch. A null title leaves a leading
/// colon, as in ": Preencha o peso coletado".
/// </summary>
public sealed class DialogoGravado : MessageDialog
{
    public List<string> Mensagens { get; } = [];

    protected override Task<MessageDialogResult> Show(string? title, string message, EventLevel level, bool question)
    {
        Mensagens.Add($"{title}: {message}");
        return Task.FromResult(MessageDialogResult.Ok);
    }
}

public sealed class Ambiente
{
    public const string Porta = "/dev/ttyTeste0";

    /// <summary>
    /// Builds the container and then runs the startup's Iniciar through Executar without awaiting
    /// it, so the first screen is already on top when the constructor returns.
    /// </summary>
    public Ambiente(string porta = Porta)
    {
        Composicao = new Composicao(porta, Dialogo, Porta);
        var startup = Composicao.Container.Resolve<AplicativoFertilStartup>();
        Executar(() => _ = startup.Iniciar(CancellationToken.None));
    }

    public DialogoGravado Dialogo { get; } = new();

    public Composicao Composicao { get; }

    public PresentationModel? Topo => Composicao.Navegacao.Top;

    public T Tela<T>() where T : PresentationModel => Assert.IsType<T>(Topo);

    /// <summary>
    /// Posts the action to the composition's context and then calls Settle with 300 ms. Work the
    /// action starts is therefore run on that context before the test reads any screen state.
    /// </summary>
    public void Executar(Action acao)
    {
        Composicao.Contexto.Post(_ => acao(), null);
        Composicao.Contexto.Settle(TimeSpan.FromMilliseconds(300));
    }

    public void Pressionar(ICommand comando, object? parametro = null) => Executar(() => comando.Execute(parametro));

    public T Obter<T>(Func<Task<T>> consulta) => Composicao.Contexto.Run(consulta);

    /// <summary>
    /// Resolves T from the container and pushes it through the generic
    /// NavigationController.RunAsync. It then asserts that T is the screen now on top.
    /// </summary>
    public T Abrir<T>() where T : PresentationModel
    {
        var modelo = Composicao.Container.Resolve<T>();
        var tipos = typeof(T);
        // Walks up the base types to find PresentationModelBase<TIn, TOut> and read its type
        // arguments. T has to derive from that type for the loop to end.
        while (!tipos.IsGenericType || tipos.GetGenericTypeDefinition() != typeof(PresentationModelBase<,>))
            tipos = tipos.BaseType!;
        var executar = typeof(NavigationController).GetMethod(nameof(NavigationController.RunAsync))!.MakeGenericMethod(tipos.GetGenericArguments());
        // A screen whose input type is Void gets Void.Value. Every other input type gets null.
        Executar(() => executar.Invoke(Composicao.Navegacao, [modelo, tipos.GetGenericArguments()[0] == typeof(Solribex.Void) ? Solribex.Void.Value : null]));
        return Tela<T>();
    }

    public T Rodar<T, TIn, TOut>(T modelo, TIn entrada) where T : PresentationModelBase<TIn, TOut>
    {
        Executar(() => _ = Composicao.Navegacao.RunAsync(modelo, entrada));
        return Tela<T>();
    }

    public ModeloApresentacaoTelaInicialFertil EscolherTipo(int tipoAplicativo)
    {
        var inicial = Tela<ModeloApresentacaoTelaInicialFertil>();
        Executar(inicial.ObterStrings);
        var configuracao = Tela<ModeloApresentacaoConfiguracaoAplicativoSpreader>();
        configuracao.TipoAplicativo = tipoAplicativo;
        Pressionar(configuracao.ComandoSalvar);
        Executar(inicial.ObterStrings);
        return inicial;
    }

    public ModeloApresentacaoTelaInicialFertil IniciarTrabalho(int tipoAplicativo)
    {
        var inicial = EscolherTipo(tipoAplicativo);
        Pressionar(inicial.BtnNavegacao);
        var trabalhos = Tela<ModeloApresentacaoGerenciamentoTrabalho>();
        trabalhos.NomeNovoTrabalho = "Talhao";
        Pressionar(trabalhos.ComandoCriar);
        Pressionar(trabalhos.ComandoSelecionar);
        return inicial;
    }

    /// <summary>
    /// Pumps the context in 50 ms slices until the condition holds or the time limit passes. The
    /// final assert checks the condition again, so a timeout fails the test.
    /// </summary>
    public void AguardarAte(Func<bool> condicao, int segundos = 10)
    {
        var limite = DateTime.UtcNow.AddSeconds(segundos);
        while (!condicao() && DateTime.UtcNow < limite)
            Composicao.Contexto.Pump(TimeSpan.FromMilliseconds(50));
        Assert.True(condicao());
    }
}
