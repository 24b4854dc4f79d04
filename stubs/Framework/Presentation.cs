// Stand-in for the maker's presentation framework: presentation models, presenters, navigation stack, dialogs and commands.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Solribex.Presentation.View.UseCase
{
    public interface PresentationModel : INotifyPropertyChanged
    {
        void Sair();
    }

    public abstract class PresentationModelBase<TIn, TOut> : PresentationModel, IDisposable
    {
        private TaskCompletionSource<TOut> conclusao = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual Task OnRunStarting(TIn input) => Task.CompletedTask;

        protected virtual Task OnRunFinishing() => Task.CompletedTask;

        protected Task<bool> Finish(TOut result) => Task.FromResult(conclusao.TrySetResult(result));

        void PresentationModel.Sair() => conclusao.TrySetResult(default!);

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null) => OnPropertyChanged(propertyName);

        public bool RaiseAndSetIfChanged<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        internal async Task<TOut> Run(TIn input)
        {
            conclusao = new(TaskCreationOptions.RunContinuationsAsynchronously);
            await OnRunStarting(input);
            return await conclusao.Task;
        }

        internal Task Finishing() => OnRunFinishing();
    }

    public class PresenterBase<TModel, TIn, TOut>(Func<TModel> criarModelo)
        where TModel : PresentationModelBase<TIn, TOut>
    {
        public TModel CreateModel() => criarModelo();
    }

    public sealed class Factory<T>(Func<T> criar)
    {
        public T Create() => criar();
    }
}

namespace Solribex.Presentation.View
{
    using Solribex.Presentation.View.UseCase;

    public class NavigationController
    {
        private readonly List<PresentationModel> pilha = [];

        public IReadOnlyList<PresentationModel> Stack
        {
            get
            {
                lock (pilha)
                    return [.. pilha];
            }
        }

        public PresentationModel? Top => Stack.LastOrDefault();

        public Task<Void> PushAsync<TModel>(PresenterBase<TModel, Void, Void> presenter)
            where TModel : PresentationModelBase<Void, Void> =>
            PushAsync(presenter, Void.Value);

        public Task<Void> PushAsync<TModel, TIn>(PresenterBase<TModel, TIn, Void> presenter, TIn input)
            where TModel : PresentationModelBase<TIn, Void> =>
            RunAsync(presenter.CreateModel(), input);

        public Task<TOut> PushAsync<TModel, TOut>(PresenterBase<TModel, Void, TOut> presenter)
            where TModel : PresentationModelBase<Void, TOut> =>
            PushAsync(presenter, Void.Value);

        public Task<TOut> PushAsync<TModel, TIn, TOut>(PresenterBase<TModel, TIn, TOut> presenter, TIn input)
            where TModel : PresentationModelBase<TIn, TOut> =>
            RunAsync(presenter.CreateModel(), input);

        public async Task<TOut> RunAsync<TIn, TOut>(PresentationModelBase<TIn, TOut> model, TIn input)
        {
            lock (pilha)
                pilha.Add(model);
            try
            {
                return await model.Run(input);
            }
            finally
            {
                lock (pilha)
                    pilha.Remove(model);
                await model.Finishing();
            }
        }

        public Task<bool> PopAsync(PresentationModel model)
        {
            lock (pilha)
                if (!pilha.Contains(model))
                    return Task.FromResult(false);
            model.Sair();
            return Task.FromResult(true);
        }

        public Task<bool> PopAsync<TResult>(PresentationModel model) => PopAsync(model);
    }

    public enum EventLevel
    {
        Informational,
        Information,
        Warning,
        Error,
        Critical
    }

    public enum MessageDialogResult
    {
        Ok,
        OK = Ok,
        Cancel,
        Canceled = Cancel,
        Close,
        Yes,
        No,
        Negative = No
    }

    public abstract class MessageDialog
    {
        public Task<MessageDialogResult> ShowAsync(string message, string? title = null, EventLevel level = EventLevel.Informational,
            MessageDialogResult buttons = MessageDialogResult.Ok) =>
            Show(title, message, level, false);

        public Task<MessageDialogResult> ShowQuestionAsync(string message) => Show(null, message, EventLevel.Warning, true);

        public Task ShowAlert(string title, string message, string ok) => Show(title, message, EventLevel.Warning, false);

        protected abstract Task<MessageDialogResult> Show(string? title, string message, EventLevel level, bool question);
    }

    public enum SynchronizationBehavior
    {
        Default,
        OnCurrentFrameStartTime,
        PreventParallelExecution,
        InProgress,
        Synchronously,
        Ignore,
        Enqueue,
        Discard,
        BlockAll,
        InvokeNewTask,
        Exclusive,
        Warning,
        UIThread,
        Record,
        DisableWhileRunning,
        Queued,
        Block,
        QueueOnBusySkipIfQueuedLevel1,
        BackgroundThread,
        AwaitAsyncCompletionOnSamePersistentThread,
        Background,
        WithHigherPriority,
        Asynchronous
    }

    public sealed class SynchronizedCommand : ICommand
    {
        private readonly Func<object?, Task> acao;
        private readonly bool allowReentrance;
        private int emExecucao;

        public SynchronizedCommand(Func<Task> acao, SynchronizationBehavior behavior = SynchronizationBehavior.Default, bool allowReentrance = false)
        {
            this.acao = _ => acao();
            this.allowReentrance = allowReentrance;
        }

        public SynchronizedCommand(Action acao, SynchronizationBehavior behavior = SynchronizationBehavior.Default, bool allowReentrance = false)
            : this(() => { acao(); return Task.CompletedTask; }, behavior, allowReentrance)
        {
        }

        public SynchronizedCommand(Func<object?, Task> acao, SynchronizationBehavior behavior = SynchronizationBehavior.Default, bool allowReentrance = false)
        {
            this.acao = acao;
            this.allowReentrance = allowReentrance;
        }

        public SynchronizedCommand(Action<object?> acao, SynchronizationBehavior behavior = SynchronizationBehavior.Default, bool allowReentrance = false)
            : this(parametro => { acao(parametro); return Task.CompletedTask; }, behavior, allowReentrance)
        {
        }

        public event EventHandler? CanExecuteChanged;

        public bool CanExecute(object? parameter) => allowReentrance || emExecucao == 0;

        public async void Execute(object? parameter) => await ExecuteAsync(parameter);

        public void Execute() => Execute(null);

        public async Task ExecuteAsync(object? parameter = null)
        {
            if (!CanExecute(parameter))
                return;
            Interlocked.Increment(ref emExecucao);
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            try
            {
                await acao(parameter);
            }
            finally
            {
                Interlocked.Decrement(ref emExecucao);
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
