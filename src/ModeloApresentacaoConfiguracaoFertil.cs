/*
 * Abstract view model for a fertilizer configuration screen. It exposes shape collections and maps
 * for display, four editable fertilizer test commands, and the ICommand wrappers that send those
 * commands over the bus. Each Task handler rebuilds its command from the controller's current
 * identity plus the fields the user edited, stores it back through the property, then sends it.
 * CarregandoShape serializes the polygons in ShapeMap and writes them into the
 * work-per-application record the controller session points to. CarregarShapeAoInicializar reads
 * that record back and returns its polygon information only when the planning code is 6.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Infraestrutura.Dependency;
using Solribex.Maquina.Apresentacao.ModeloApresentacao;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TrabalhosPorAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Alarmes;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Indicadores;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.Sensores;

using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.Mensagens.Fertil;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;

using Solribex.Maquina.Embarcado.Componentes.Mensagens;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao;
using Solribex.Mathematics.Model.GeoMapping;
using Solribex.Presentation.View;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil
{
    /// <summary>
    /// Subclasses supply the concrete screen and may override the two electronics hooks, which do
    /// nothing here.
    /// </summary>
    public abstract class ModeloApresentacaoConfiguracaoFertil : ModeloApresentacaoConfiguracao
    {
        public ObservableCollection<InformacaoShapePoligono> ColecaoDeInformacaoShapePoligono { get; } = new ObservableCollection<InformacaoShapePoligono>();

        public ObservableCollection<InformacaoShapeLinha> ColecaoDeInformacaoShapeLinha { get; } = new ObservableCollection<InformacaoShapeLinha>();

        public ObservableCollection<InformacaoShapePonto> ColecaoDeInformacaoShapePonto { get; } = new ObservableCollection<InformacaoShapePonto>();

        /// <summary>
        /// Convenience constructor that creates a new MonitorDispositivos on the same bus and
        /// forwards everything to the full constructor.
        /// </summary>
        protected ModeloApresentacaoConfiguracaoFertil(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizatonContext, NavigationController navigationController,
            ModeloAplicacaoControladorFertil modeloAplicacaoControladorFertil) : this(bus, messageDialog, synchronizatonContext, navigationController, new MonitorDispositivos(bus), modeloAplicacaoControladorFertil)
        {
        }

        protected ModeloApresentacaoConfiguracaoFertil(Bus bus, MessageDialog messageDialog, SynchronizationContext synchronizatonContext, NavigationController navigationController,
            MonitorDispositivos monitorDispositivos, ModeloAplicacaoControladorFertil modeloAplicacaoControladorFertil) : base(bus, messageDialog, synchronizatonContext, navigationController, monitorDispositivos, modeloAplicacaoControladorFertil)
        {
            // The same controller model is also passed to the base class; this keeps a typed
            // reference so the fertilizer-specific members stay reachable.
            ModeloAplicacaoControladorFertil = modeloAplicacaoControladorFertil;
            ExibirCarregarShape = new SynchronizedCommand(CarregandoShape);
            // Both maps start as empty point-type maps rather than null, so CarregandoShape gets
            // past its null check unless a binding later assigns null.
            ShapeMap = new ShapeMap(ShapeType.Point);
            ShapeMapKdTree = new ShapeMap(ShapeType.Point);
            // Default command instances are required because every Task handler reads fields such
            // as Secao or RpmTeste from the current instance, which would throw if the property
            // were null.
            ComandoFertilPeso = new ComandoFertilPeso();
            ComandoFertilTestRpm = new ComandoFertilTestRpm();
            ComandoFertilVolume = new ComandoFertilVolume();
            ComandoFertilVelocidadeSimulada = new ComandoFertilVelocidadeSimulada();

            // Each wrapper runs its handler, which sends the command instance currently held in
            // the matching property.
            ComandoComandoFertilPeso = new SynchronizedCommand(TaskComandoFertilPeso);
            ComandoComandoFertilRpm = new SynchronizedCommand(TaskComandoFertilRpm);
            ComandoComandoFertilVolume = new SynchronizedCommand(TaskComandoFertilVolume);
            ComandoComandoFertilVelocidadeSimulada = new SynchronizedCommand(TaskComandoFertilVelocidadeSimulada);
            ComandoObterEletronica = new SynchronizedCommand(TaskObterEletronica);
            ComandoAlterarEletronica = new SynchronizedCommand(TaskAlterarEletronica);
        }

        public ICommand ComandoComandoFertilPeso { get; }

        public ICommand ComandoComandoFertilRpm { get; }

        public ICommand ComandoComandoFertilVolume { get; }
        public ICommand ComandoObterEletronica { get; }
        public ICommand ComandoAlterarEletronica { get; }
        public ICommand ComandoComandoFertilVelocidadeSimulada { get; }

        /// <summary>
        /// Setters in this group skip assignment and notification when Equals reports the same
        /// value, so re-assigning an equal object raises no PropertyChanged.
        /// </summary>
        public ComandoFertilPeso ComandoFertilPeso
        {
            get => this._ComandoFertilPeso;
            set
            {
                if (Equals(this._ComandoFertilPeso, value)) return;
                this._ComandoFertilPeso = value;
                OnPropertyChanged(nameof(ComandoFertilPeso));
            }
        }

        public ComandoFertilTestRpm ComandoFertilTestRpm
        {
            get => this._ComandoFertilTestRpm;
            set
            {
                if (Equals(this._ComandoFertilTestRpm, value)) return;
                this._ComandoFertilTestRpm = value;
                OnPropertyChanged(nameof(ComandoFertilTestRpm));
            }
        }

        public ComandoFertilVolume ComandoFertilVolume
        {
            get => this._ComandoFertilVolume;
            set
            {
                if (Equals(this._ComandoFertilVolume, value)) return;
                this._ComandoFertilVolume = value;
                OnPropertyChanged(nameof(ComandoFertilVolume));
            }
        }
        public ComandoFertilVelocidadeSimulada ComandoFertilVelocidadeSimulada
        {
            get => this._ComandoFertilVelocidadeSimulada;
            set
            {
                if (Equals(this._ComandoFertilVelocidadeSimulada, value)) return;
                this._ComandoFertilVelocidadeSimulada = value;
                OnPropertyChanged(nameof(ComandoFertilVelocidadeSimulada));
            }
        }


        /// <summary>
        /// Runs CarregandoShape, which pushes the polygons of ShapeMap into the current work
        /// record.
        /// </summary>
        public ICommand ExibirCarregarShape { get; }

        public ModeloAplicacaoControladorFertil ModeloAplicacaoControladorFertil { get; }

        public ShapeMap ShapeMap
        {
            get => this._ShapeMap;
            set
            {
                if (Equals(this._ShapeMap, value)) return;
                this._ShapeMap = value;
                OnPropertyChanged(nameof(ShapeMap));
            }
        }

        public ShapeMap ShapeMapKdTree
        {
            get => this._ShapeMapKdTree;
            set
            {
                if (Equals(this._ShapeMapKdTree, value)) return;
                this._ShapeMapKdTree = value;
                OnPropertyChanged(nameof(ShapeMapKdTree));
            }
        }

        /// <summary>
        /// Always resolves to the Spreader value from the factory; nothing in this class varies it.
        /// </summary>
        protected IdentidadeAplicativo IdentidadeAplicativo => FabricaIdentidadeAplicativo.Spreader;

        #region Métodos Auxiliares

        /// <summary>
        /// Backing fields are hidden from the debugger so that only the notifying properties appear
        /// there.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ComandoFertilPeso _ComandoFertilPeso;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ComandoFertilTestRpm _ComandoFertilTestRpm;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ComandoFertilVolume _ComandoFertilVolume;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ComandoFertilVelocidadeSimulada _ComandoFertilVelocidadeSimulada;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ShapeMap _ShapeMap;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ShapeMap _ShapeMapKdTree;

        /// <summary>
        /// Runs the controller model's finalize command before popping this page from navigation;
        /// the pop result is discarded.
        /// </summary>
        public async Task FuncaoVoltar()
        {
            this.ModeloAplicacaoControladorFertil.ComandoFinalizar.Execute(null);
            _ = await NavigationController.PopAsync(this).WithSync();
        }

        /// <summary>
        /// Uses Obter rather than ObterOuInicializar, so no record is created when none exists.
        /// Controlador must be non-null or the dereference throws, since there is no null check
        /// here. The method returns null when the record lookup fails, when the planning code is
        /// anything other than 6, or when the information query fails. Warnings from both lookups
        /// are discarded.
        /// </summary>
        public async Task<InformacaoShapePoligono?> CarregarShapeAoInicializar()
        {
            var obter = await RepositorioTrabalhoPorAplicacao.Obter<MetasSensorFertil, MetasAlarmeFertil, MetasIndicadorFertil>(this.Bus, this.ModeloAplicacaoControladorFertil.Identidade.IdentidadeDispositivo,
                ModeloAplicacaoControladorFertil.Controlador!.ConfiguracaoControlador.SessaoDeTrabalho.IdentidadeTrabalhoPorAplicacaoApontado, CancellationToken.None).WithSync();

            if (obter.TryGetValue(out var trabalhoPorAplicacao, out var avisos))
            {
                if (trabalhoPorAplicacao.InformacaoPlanejamento.Code == 6)
                {
                    // The query is addressed to the device of the controller model's own identity
                    // and carries the stored planning information, asking for it back as polygon
                    // information.
                    var consultaTrabalho = new ObterInformacaoTrabalho<InformacaoShapePoligono>(ModeloAplicacaoControladorFertil.Identidade.IdentidadeDispositivo,
                    trabalhoPorAplicacao.InformacaoPlanejamento);
                    var resultadoTrabalho = await Bus.Send(consultaTrabalho, CancellationToken.None).NoSync();

                    if (resultadoTrabalho.TryGetValue(out var informacaoTrabalhoObtida, out var avisosTrabalho))
                    {
                        return informacaoTrabalhoObtida;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns silently, with no dialog, when there is no controller or no map. A failed
        /// serialization also ends the method without showing anything. Only a failure to get or
        /// create the work record is reported to the user.
        /// </summary>
        public async Task CarregandoShape()
        {
            //se não estiver conectado ao controlador sai 
            if (this.ModeloAplicacaoControladorFertil.Controlador is null)
                return;

            //Carregando informação do shape se existir
            if (this.ShapeMap == null)
                return;

            // Converts the shapes held in the map into the polygon form that the serialization
            // query expects.
            var listaDePoligonos = ShapeMap.ToInformacaoShapePoligono();

            // The serialization request goes to the connected controller's device. The serialized
            // result later replaces the record's planning information.
            var consulta = new ObterInformacaoSerializada<InformacaoShapePoligono>(ModeloAplicacaoControladorFertil.Controlador.Identidade.IdentidadeDispositivo,
            listaDePoligonos);

            var resultado = await Bus.Send(consulta, CancellationToken.None).WithSync();

            if(resultado.TryGetValue(out var informacaoSerializada, out var aviso))
            {
                // ObterOuInicializar creates a record when none exists, so a first shape upload
                // still produces something to update.
                var consultaTrabalhoPorAplicacao = await RepositorioTrabalhoPorAplicacao.ObterOuInicializar<MetasSensorFertil, MetasAlarmeFertil, MetasIndicadorFertil>(this.Bus, ModeloAplicacaoControladorFertil.Controlador!.Identidade.IdentidadeDispositivo,
            ModeloAplicacaoControladorFertil.Controlador!.ConfiguracaoControlador.SessaoDeTrabalho.IdentidadeTrabalhoPorAplicacaoApontado, CancellationToken.None).WithSync();

                // On failure the warnings are shown in an error dialog and the method stops before
                // any update is sent.
                if (!consultaTrabalhoPorAplicacao.TryGetValue(out var consulataTrabalhoPorAplicacao, out var avisos))
                {
                    await MessageDialog.ShowAsync(avisos!.ToString(), "ERRO", EventLevel.Error).WithSync();
                    return;
                }

                // Rebuilds the record instead of editing it. Identity and execution info are
                // cloned, the client identity comes from the device session, and the serialized
                // shape becomes the planning info. Dates, goals and summaries are carried over
                // unchanged.
                consulataTrabalhoPorAplicacao = new TrabalhoPorAplicacao<MetasSensorFertil, MetasAlarmeFertil, MetasIndicadorFertil>(
                    consulataTrabalhoPorAplicacao.Identidade.Clone(), SessaoDoDispositivo.Configuracao.IdentidadeCliente, informacaoSerializada,
                    consulataTrabalhoPorAplicacao.InformacaoExecucao.Clone(), consulataTrabalhoPorAplicacao.DataInicio, consulataTrabalhoPorAplicacao.DataFim, consulataTrabalhoPorAplicacao.MetaSensor, consulataTrabalhoPorAplicacao.MetaAlarme, consulataTrabalhoPorAplicacao.MetaIndicador,
                consulataTrabalhoPorAplicacao.ResumoSensor, consulataTrabalhoPorAplicacao.ResumoAlarme, consulataTrabalhoPorAplicacao.ResumoIndicador);

                // The update is addressed to the device taken from the record's own work identity.
                // The send result is not inspected, so a rejected update goes unreported.
                await this.Bus.Send(new AlterarTrabalhoPorAplicacao(consulataTrabalhoPorAplicacao.Identidade.IdentidadeTrabalho.
             IdentidadeDispositivo, consulataTrabalhoPorAplicacao.CriarTrabalhoPorAplicacao()), CancellationToken.None).WithSync();

            }


        }

        #endregion;

        /// <summary>
        /// Default hook does nothing; subclasses override it to change the electronics
        /// configuration.
        /// </summary>
        protected virtual Task TaskAlterarEletronica()
        {
            return Task.CompletedTask;
        }
        /// <summary>
        /// Default hook does nothing; subclasses override it to read the electronics configuration.
        /// </summary>
        protected virtual Task TaskObterEletronica()
        {
            return Task.CompletedTask;
        }
        /// <summary>
        /// Rebuilds the volume command with the current controller identity. Section, weight, test
        /// RPM and product are kept from what the user edited. Assigning through the property
        /// notifies bindings before the new instance is sent.
        /// </summary>
        private async Task TaskComandoFertilVolume()
        {
            this.ComandoFertilVolume = new ComandoFertilVolume(this.ModeloAplicacaoControladorFertil.Identidade.IdentidadeDispositivo,
                this.ModeloAplicacaoControladorFertil.Identidade, this.ComandoFertilVolume.Secao, this.ComandoFertilVolume.Peso,
                this.ComandoFertilVolume.RpmTeste, this.ComandoFertilVolume.EnumProduto);

            await this.Bus.Send(this.ComandoFertilVolume).WithSync();
        }

        /// <summary>
        /// Same rebuild-then-send pattern. It keeps the simulated speed and the three dose values
        /// and refreshes only the identities.
        /// </summary>
        private async Task TaskComandoFertilVelocidadeSimulada()
        {
            this.ComandoFertilVelocidadeSimulada = new ComandoFertilVelocidadeSimulada(this.ModeloAplicacaoControladorFertil.Identidade.IdentidadeDispositivo,
                this.ModeloAplicacaoControladorFertil.Identidade, this.ComandoFertilVelocidadeSimulada.VelocidadeSimulada, this.ComandoFertilVelocidadeSimulada.Dose1,
                this.ComandoFertilVelocidadeSimulada.Dose2, this.ComandoFertilVelocidadeSimulada.Dose3);

            await this.Bus.Send(this.ComandoFertilVelocidadeSimulada).WithSync();

        }
        /// <summary>
        /// Keeps section, test RPM, number of turns and product, and replaces the identities with
        /// the controller's current ones before sending.
        /// </summary>
        private async Task TaskComandoFertilPeso()
        {
            this.ComandoFertilPeso = new ComandoFertilPeso(this.ModeloAplicacaoControladorFertil.Identidade.IdentidadeDispositivo,
                this.ModeloAplicacaoControladorFertil.Identidade, this.ComandoFertilPeso.Secao, this.ComandoFertilPeso.RpmTeste,
                this.ComandoFertilPeso.QuantidadeDeVoltas, this.ComandoFertilPeso.EnumProduto);


            await this.Bus.Send(this.ComandoFertilPeso).WithSync();
        }

        /// <summary>
        /// Keeps section, maximum RPM, motor run time and product, then sends the rebuilt command
        /// held in ComandoFertilTestRpm.
        /// </summary>
        private async Task TaskComandoFertilRpm()
        {
            this.ComandoFertilTestRpm = new ComandoFertilTestRpm(this.ModeloAplicacaoControladorFertil.Identidade.IdentidadeDispositivo,
                this.ModeloAplicacaoControladorFertil.Identidade, this.ComandoFertilTestRpm.Secao, this.ComandoFertilTestRpm.RpmMaximo,
                this.ComandoFertilTestRpm.TempoParaMotorRodar, this.ComandoFertilTestRpm.EnumProduto);


            await this.Bus.Send(this.ComandoFertilTestRpm).WithSync();
        }
    }
}
