/*
 * Starts or stops the position-sensor source of a spreader device. The source is picked by a
 * TipoSensorPosicao value: an analog sensor, a file simulator, the SimuladorFigthGear simulator,
 * or a serial port. Callers enter through one of three SelecionarTipoSensorPosicao overloads,
 * keyed by a device session, a device identity or an already loaded device application. The
 * identity overload loads the device application and forwards to the third overload. The session
 * overload first normalizes the stored serial baud rate, then takes a precise or a normal start
 * path, while the device-application overload can also finalize a source. Each path ends in a bus
 * command or a ComunicacaoSensorAnalogico call, and the session-based starts show an error dialog
 * when the command returns warnings.
 */
using System.Threading.Tasks;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.SessoesDeOperacao.Dados;
using Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.InicializacaoDados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloBasico.SensoresPosicao.Dados;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloSimulado;
using Solribex.Maquina.Embarcado.Componentes.Mensagens.ModuloSimulado.ModuloBasico;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;
using Solribex.Presentation.View;
using Solribex.Validation;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.InicializacaoDados
{
    /// <summary>
    /// Keeps the bus, the dialog service and the analog-sensor service for the life of the object,
    /// and all start and stop paths share them. Beyond those, the only mutable state is the last
    /// device application handed to the device-application overload.
    /// </summary>
    public class SelecaoTipoSensorPosicao
    {
        private readonly Bus bus;
        private readonly MessageDialog messageDialog;
        private readonly ComunicacaoSensorAnalogico comunicacaoSensorAnalogico;
        private DispositivoAplicativo<ParametrosAplicativoSpreader> dispositivoAplicativo;
        /// <summary>
        /// The dispositivoAplicativo field starts as an empty DispositivoAplicativo, so it is not
        /// null before any selection.
        /// </summary>
        public SelecaoTipoSensorPosicao(Bus bus, MessageDialog messageDialog,ComunicacaoSensorAnalogico comunicacaoSensorAnalogico)
        {
            this.bus = bus;
            this.messageDialog = messageDialog;
            this.comunicacaoSensorAnalogico=comunicacaoSensorAnalogico;
            dispositivoAplicativo = new DispositivoAplicativo<ParametrosAplicativoSpreader>();
        }

        /// <summary>
        /// Returns silently for a null session. Otherwise it awaits TaskObterDispositivoAplicativo
        /// before looking at the type, so a stored 9600 baud rate is rewritten even when the type
        /// falls to default and nothing is started. posicaoPreciso true sends the Preciso command
        /// variants and false sends the plain ones. All eleven PortaSerial types share one start
        /// path because the serial methods send the stored TipoAntena, not this argument.
        /// </summary>
        public async Task SelecionarTipoSensorPosicao(SessaoDoDispositivo sessaoDoDispositivo,
                                                      TipoSensorPosicao tipoSensorPosicao, bool posicaoPreciso = true)
        {
            if (sessaoDoDispositivo == null) return;

            await TaskObterDispositivoAplicativo(sessaoDoDispositivo);

            if (posicaoPreciso)
                switch (tipoSensorPosicao)
                {
                    // The analog sensor is switched on the same way in both branches:
                    // InicializarSensorAnalogicoPreciso makes exactly the call that
                    // InicializarSensorAnalogico makes.
                    case TipoSensorPosicao.Analogico:
                        await InicializarSensorAnalogicoPreciso(sessaoDoDispositivo);
                        break;
                    case TipoSensorPosicao.SimuladorArquivo:
                        await InicializarSetupArquivoVeiculoPreciso(sessaoDoDispositivo);
                        break;
                    case TipoSensorPosicao.SimuladorFigthGear:
                        await InicializarSetupFlightGearVeiculoPreciso(sessaoDoDispositivo);
                        break;
                    case TipoSensorPosicao.PortaSerialGPRMC:
                    case TipoSensorPosicao.PortaSerialGPVTG:
                    case TipoSensorPosicao.PortaSerialGPGGA:
                    case TipoSensorPosicao.PortaSerialGPGSA:
                    case TipoSensorPosicao.PortaSerialGPGSV:
                    case TipoSensorPosicao.PortaSerialGNRMC:
                    case TipoSensorPosicao.PortaSerialGNVTG:
                    case TipoSensorPosicao.PortaSerialGNGGA:
                    case TipoSensorPosicao.PortaSerialGNGSA:
                    case TipoSensorPosicao.PortaSerialGNGSV:
                    case TipoSensorPosicao.PortaSerialComTempo:
                        await InicializarSetupPortaSerialVeiculoPreciso(sessaoDoDispositivo);
                        break;
                    // Types not listed are ignored without any message to the user.
                    default:
                        break;
                }
            else
                switch (tipoSensorPosicao)
                {
                    case TipoSensorPosicao.Analogico:
                        await InicializarSensorAnalogico(sessaoDoDispositivo);
                        break;
                    case TipoSensorPosicao.SimuladorArquivo:
                        await InicializarSetupArquivoVeiculo(sessaoDoDispositivo);
                        break;
                    case TipoSensorPosicao.SimuladorFigthGear:
                        await InicializarSetupFlightGearVeiculo(sessaoDoDispositivo);
                        break;
                    case TipoSensorPosicao.PortaSerialGPRMC:
                    case TipoSensorPosicao.PortaSerialGPVTG:
                    case TipoSensorPosicao.PortaSerialGPGGA:
                    case TipoSensorPosicao.PortaSerialGPGSA:
                    case TipoSensorPosicao.PortaSerialGPGSV:
                    case TipoSensorPosicao.PortaSerialGNRMC:
                    case TipoSensorPosicao.PortaSerialGNVTG:
                    case TipoSensorPosicao.PortaSerialGNGGA:
                    case TipoSensorPosicao.PortaSerialGNGSA:
                    case TipoSensorPosicao.PortaSerialGNGSV:
                    case TipoSensorPosicao.PortaSerialComTempo:
                        await InicializarSetupPortaSerialVeiculo(sessaoDoDispositivo);
                        break;
                    default:
                        break;
                }
        }
        /// <summary>
        /// Loads or creates the spreader device application, passing the identity as both arguments
        /// of ObterOuInicializar, and forwards inicializar and posicaoPreciso to the
        /// device-application overload. When the query holds no value the call ends quietly and its
        /// warnings are dropped.
        /// </summary>
        public async Task SelecionarTipoSensorPosicao(Solribex.Dominio.Mensagens.ModuloCapacidade.Dados.IdentidadeDispositivo identidadeDispositivo,
                                                      TipoSensorPosicao tipoSensorPosicao, bool inicializar = true, bool posicaoPreciso = true)
        {
            var consulta = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(bus, identidadeDispositivo, identidadeDispositivo);
            if (consulta.TryGetValue(out var dispositivoAplicativoObtido, out _))
                await SelecionarTipoSensorPosicao(dispositivoAplicativoObtido, tipoSensorPosicao, inicializar, posicaoPreciso);
        }
        /// <summary>
        /// Unlike the session overload, this one can stop a source: inicializar false picks the
        /// Finalizar method for the type. It does not rewrite the baud rate, and it returns without
        /// effect for a null device application.
        /// </summary>
        public async Task SelecionarTipoSensorPosicao(DispositivoAplicativo<ParametrosAplicativoSpreader> dispositivoAplicativo,
                                                      TipoSensorPosicao tipoSensorPosicao,bool inicializar=true, bool posicaoPreciso = true)
        {
            if (dispositivoAplicativo == null) return;

            // Replaces the device application set by the constructor or by an earlier call with
            // the one given here.
            this.dispositivoAplicativo = dispositivoAplicativo;
          
            switch (tipoSensorPosicao)
            {
                
                case TipoSensorPosicao.Analogico:
                   // The conditional operator chooses which method's task is awaited. Only the
                   // chosen method runs, so inicializar false never switches the sensor on.
                   await(inicializar? InicializarSensorAnalogico(dispositivoAplicativo.Identidade.IdentidadeDispositivo):
                      FinalizarSensorAnalogico(dispositivoAplicativo.Identidade.IdentidadeDispositivo));
                    break;
                case TipoSensorPosicao.SimuladorArquivo:
                    await (inicializar?InicializarSetupArquivoVeiculo(dispositivoAplicativo.Identidade.IdentidadeDispositivo):
                        FinalizarSetupArquivoVeiculo(dispositivoAplicativo.Identidade.IdentidadeDispositivo));
                    break;
                // Stopping this type completes at once without sending anything; starting it sends
                // a command for the device identity.
                case TipoSensorPosicao.SimuladorFigthGear:
                    await (inicializar ? InicializarSetupFlightGearVeiculo(dispositivoAplicativo.Identidade.IdentidadeDispositivo):
                        FinalizarSetupFlightGearVeiculo(dispositivoAplicativo.Identidade.IdentidadeDispositivo));
                    break;
                case TipoSensorPosicao.PortaSerialGPRMC:
                case TipoSensorPosicao.PortaSerialGPVTG:
                case TipoSensorPosicao.PortaSerialGPGGA:
                case TipoSensorPosicao.PortaSerialGPGSA:
                case TipoSensorPosicao.PortaSerialGPGSV:
                case TipoSensorPosicao.PortaSerialGNRMC:
                case TipoSensorPosicao.PortaSerialGNVTG:
                case TipoSensorPosicao.PortaSerialGNGGA:
                case TipoSensorPosicao.PortaSerialGNGSA:
                case TipoSensorPosicao.PortaSerialGNGSV:
                case TipoSensorPosicao.PortaSerialComTempo:
                    // Start and stop send the same AlterarSensorPosicaoSerial command and differ
                    // only in the second argument, true to start and false to stop. Port, baud
                    // rate and antenna type fall back to the same defaults in both cases.
                    await (inicializar?InicializarSetupPortaSerialVeiculo(dispositivoAplicativo):
                        FinalizarSetupPortaSerialVeiculo(dispositivoAplicativo));
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Loads or creates the device application. If the stored Baudrate is exactly 9600, it
        /// raises it to 115200 and saves it through Alterar before any start path reads it. Any
        /// other value, null included, is left unchanged, and nothing happens when the query holds
        /// no value. Example: a stored 9600 becomes 115200 and is persisted, while a stored 57600
        /// stays 57600.
        /// </summary>
        private async Task  TaskObterDispositivoAplicativo(SessaoDoDispositivo sessaoDoDispositivo)
        {
            var consultaDispAplicativo = await
                            RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(bus,
                                                                               sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                                                               sessaoDoDispositivo.Identidade.IdentidadeDispositivo);

            if (consultaDispAplicativo.TryGetValue(out DispositivoAplicativo<ParametrosAplicativoSpreader> dispositivoAplicativo,
                                                  out AvisosDispositivoAplicativo avisos))
            {
                if (dispositivoAplicativo.Parametros.Baudrate == 9600)
                {
                    dispositivoAplicativo.Parametros.Baudrate = 115200;
                    await RepositorioDispositivoAplicativoSpreader.Alterar(bus, 
                                                                 sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                                                 dispositivoAplicativo);
                }
            }
        }
        /// <summary>
        /// Sends the serial command with false as its second argument, using the stored port, baud
        /// rate and antenna type, or the fixed defaults where they are null. The returned warnings
        /// are not inspected.
        /// </summary>
        private async Task FinalizarSetupPortaSerialVeiculo(DispositivoAplicativo<ParametrosAplicativoSpreader> dispositivoAplicativo)
        {
            var aviso = await bus.Send(new AlterarSensorPosicaoSerial(dispositivoAplicativo.Identidade.IdentidadeDispositivo,
                                                                      false,
                                                                      dispositivoAplicativo.Parametros.Porta ?? "dev/ttyHSL1",
                                                                      dispositivoAplicativo.Parametros.Baudrate ?? 115200,
                                                                      true,dispositivoAplicativo.Parametros.TipoAntena ?? TipoSensorPosicao.PortaSerialGPGGA));
        }
        /// <summary>
        /// This type has nothing to undo, so the method returns an already completed task.
        /// </summary>
        private Task FinalizarSetupFlightGearVeiculo(Solribex.Dominio.Mensagens.ModuloCapacidade.Dados.IdentidadeDispositivo identidadeDispositivo)        {
            return Task.CompletedTask;
        }
        /// <summary>
        /// Sends the file simulator command with false and an empty string. The result is not
        /// checked.
        /// </summary>
        private async Task FinalizarSetupArquivoVeiculo(Solribex.Dominio.Mensagens.ModuloCapacidade.Dados.IdentidadeDispositivo identidadeDispositivo)
        {
            var aviso = await bus.Send(new AlterarSensorPosicaoArquivo(identidadeDispositivo, false, string.Empty));
        }
        /// <summary>
        /// Sends AlterarSensorPosicaoAnalogico with only the identity, and the returned warnings
        /// are discarded.
        /// </summary>
        private async Task FinalizarSensorAnalogico(Solribex.Dominio.Mensagens.ModuloCapacidade.Dados.IdentidadeDispositivo identidadeDispositivo)
        {
            var aviso = await bus.Send(new AlterarSensorPosicaoAnalogico(identidadeDispositivo));
        }
        /// <summary>
        /// Start counterpart of FinalizarSetupPortaSerialVeiculo, used by the device-application
        /// overload. It sends true and shows no dialog when the command returns warnings.
        /// </summary>
        private async Task  InicializarSetupPortaSerialVeiculo(DispositivoAplicativo<ParametrosAplicativoSpreader> dispositivoAplicativo)
        {
            var avisosComponenteSimulado = await bus.Send(new AlterarSensorPosicaoSerial(dispositivoAplicativo.Identidade.IdentidadeDispositivo,
                                                                                                  true,
                                                                                                  dispositivoAplicativo.Parametros.Porta ?? "dev/ttyHSL1",
                                                                                                  dispositivoAplicativo.Parametros.Baudrate ?? 115200,
                                                                                                  true,
                                                                                                  dispositivoAplicativo.Parametros.TipoAntena ??
                                                                                                   TipoSensorPosicao.PortaSerialGPGGA));
            
        }
        /// <summary>
        /// Sends AlterarSensorPosicaoPrecisoSerial with true and the stored parameters or their
        /// defaults. Warnings are neither checked nor shown.
        /// </summary>
        private async Task InicializarSetupPortaSerialVeiculoPreciso(DispositivoAplicativo<ParametrosAplicativoSpreader> dispositivoAplicativo)
        {
            var avisosComponenteSimulado = await bus.Send(new AlterarSensorPosicaoPrecisoSerial(dispositivoAplicativo.Identidade.IdentidadeDispositivo,
                                                                                                  true,
                                                                                                  dispositivoAplicativo.Parametros.Porta ?? "dev/ttyHSL1",
                                                                                                  dispositivoAplicativo.Parametros.Baudrate ?? 115200,
                                                                                                  true,
                                                                                                  dispositivoAplicativo.Parametros.TipoAntena ??
                                                                                                   TipoSensorPosicao.PortaSerialGPGGA));

        }
        /// <summary>
        /// Loads the device application again, so it sees any baud rate that
        /// TaskObterDispositivoAplicativo already saved. It repeats the same 9600 to 115200 rewrite
        /// before building the serial start command.
        /// </summary>
        private async Task InicializarSetupPortaSerialVeiculo(SessaoDoDispositivo sessaoDoDispositivo)
        {
            Requires.NotNull(sessaoDoDispositivo, nameof(sessaoDoDispositivo));
            var consultaDispAplicativo = await
                            RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(bus,
                                                                               sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                                                               sessaoDoDispositivo.Identidade.IdentidadeDispositivo);
            AvisosComponenteSimulado avisosComponenteSimulado;
            // Each null parameter falls back on its own. Example: Porta set, Baudrate null and
            // TipoAntena null sends the stored port, 115200 and PortaSerialGPGGA.
            if (consultaDispAplicativo.TryGetValue(out DispositivoAplicativo<ParametrosAplicativoSpreader> dispositivoAplicativo,
                                                  out AvisosDispositivoAplicativo avisos))
            {
                if (dispositivoAplicativo.Parametros.Baudrate == 9600)
                {
                    dispositivoAplicativo.Parametros.Baudrate = 115200;
                    await RepositorioDispositivoAplicativoSpreader.Alterar(bus,
                                                                 sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                                                 dispositivoAplicativo);
                }


                avisosComponenteSimulado = await bus.Send(new AlterarSensorPosicaoSerial(sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                                                         true,
                                                                         dispositivoAplicativo.Parametros.Porta ?? "dev/ttyHSL1",
                                                                         dispositivoAplicativo.Parametros.Baudrate ?? 115200,
                                                                         true,dispositivoAplicativo.Parametros.TipoAntena??
                                                                          TipoSensorPosicao.PortaSerialGPGGA));
            }
            else
            {
                // Without a device application, all three fixed defaults are used together.
                avisosComponenteSimulado = await bus.Send(new AlterarSensorPosicaoSerial(sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                                                         true,
                                                                         "dev/ttyHSL1",
                                                                         115200,
                                                                         true,
                                                                         TipoSensorPosicao.PortaSerialGPGGA));
            }

            // Nenhum means no warnings. Any other value is shown in an error dialog with the enum
            // name as its text, and the method still completes normally without throwing.
            if (avisosComponenteSimulado != AvisosComponenteSimulado.Nenhum)
            {
                await messageDialog.ShowAsync("Erro ao iniciar Simulador de Sensor de Posicao Serial", avisosComponenteSimulado.ToString(), EventLevel.Error,
                                            MessageDialogResult.Ok);
            }
        }

        /// <summary>
        /// Has the same shape as the normal serial start but sends
        /// AlterarSensorPosicaoPrecisoSerial and does not check the baud rate itself. The 9600
        /// rewrite on this path happens only in TaskObterDispositivoAplicativo, which the session
        /// overload runs first.
        /// </summary>
        private async Task InicializarSetupPortaSerialVeiculoPreciso(SessaoDoDispositivo sessaoDoDispositivo)
        {
            Requires.NotNull(sessaoDoDispositivo, nameof(sessaoDoDispositivo));
            var consultaDispAplicativo = await
                            RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(bus,
                                                                               sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                                                               sessaoDoDispositivo.Identidade.IdentidadeDispositivo);
            AvisosComponenteSimulado avisosComponenteSimulado;
            if (consultaDispAplicativo.TryGetValue(out DispositivoAplicativo<ParametrosAplicativoSpreader> dispositivoAplicativo, out AvisosDispositivoAplicativo avisos))
            {
                avisosComponenteSimulado = await bus.Send(new AlterarSensorPosicaoPrecisoSerial(sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                                                         true,
                                                                         dispositivoAplicativo.Parametros.Porta ?? "dev/ttyHSL1",
                                                                         dispositivoAplicativo.Parametros.Baudrate ?? 115200,
                                                                         true, dispositivoAplicativo.Parametros.TipoAntena ??
                                                                          TipoSensorPosicao.PortaSerialGPGGA));
            }
            else
            {
                avisosComponenteSimulado = await bus.Send(new AlterarSensorPosicaoPrecisoSerial(sessaoDoDispositivo.Identidade.IdentidadeDispositivo,
                                                                         true,
                                                                         "dev/ttyHSL1",
                                                                         115200,
                                                                         true,
                                                                         TipoSensorPosicao.PortaSerialGPGGA));
            }

            if (avisosComponenteSimulado != AvisosComponenteSimulado.Nenhum)
            {
                await messageDialog.ShowAsync("Erro ao iniciar Simulador de Sensor de Posicao Serial", avisosComponenteSimulado.ToString(), EventLevel.Error,
                                            MessageDialogResult.Ok);
            }
        }
        /// <summary>
        /// Turns the analog sensor on by the session's device identity. No warnings are checked
        /// here.
        /// </summary>
        private async Task InicializarSensorAnalogico(SessaoDoDispositivo sessaoDoDispositivo)
        {
            await comunicacaoSensorAnalogico.LigarSensorPosicaoAnalogicoPorCompleto(sessaoDoDispositivo.Identidade.IdentidadeDispositivo);
        }
        private async Task InicializarSensorAnalogicoPreciso(SessaoDoDispositivo sessaoDoDispositivo)
        {
            await comunicacaoSensorAnalogico.LigarSensorPosicaoAnalogicoPorCompleto(sessaoDoDispositivo.Identidade.IdentidadeDispositivo);
        }
        /// <summary>
        /// Identity-based form used by the device-application overload when inicializar is true.
        /// </summary>
        private async Task InicializarSensorAnalogico(Solribex.Dominio.Mensagens.ModuloCapacidade.Dados.IdentidadeDispositivo sessaoDoDispositivo)
        {
            await comunicacaoSensorAnalogico.LigarSensorPosicaoAnalogicoPorCompleto(sessaoDoDispositivo);
        }
        /// <summary>
        /// Starts the file simulator with 50 and an empty string and reports any warnings in a
        /// dialog. The precise variant below sends 100 in that position.
        /// </summary>
        private async Task InicializarSetupArquivoVeiculo(SessaoDoDispositivo sessaoDoDispositivo)
        {
            Requires.NotNull(sessaoDoDispositivo, nameof(sessaoDoDispositivo));

            var avisoSimulador = await bus.Send(new AlterarSensorPosicaoArquivo(sessaoDoDispositivo.Identidade.IdentidadeDispositivo, 50, string.Empty));

            if (avisoSimulador != AvisosComponenteSimulado.Nenhum)
            {
                await messageDialog.ShowAsync("Erro ao iniciar Simulador de Sensor de Posicao", avisoSimulador.ToString(), EventLevel.Error, MessageDialogResult.Ok);
            }
        }
        private async Task InicializarSetupArquivoVeiculoPreciso(SessaoDoDispositivo sessaoDoDispositivo)
        {
            Requires.NotNull(sessaoDoDispositivo, nameof(sessaoDoDispositivo));

            var avisoSimulador = await bus.Send(new AlterarSensorPosicaoPrecisoArquivo(sessaoDoDispositivo.Identidade.IdentidadeDispositivo, 100, string.Empty));

            if (avisoSimulador != AvisosComponenteSimulado.Nenhum)
            {                
                await messageDialog.ShowAsync("Erro ao iniciar Simulador de Sensor de Posicao", avisoSimulador.ToString(), EventLevel.Error, MessageDialogResult.Ok);
            }
        }
        /// <summary>
        /// Identity-based form used by the device-application overload. It checks the identity with
        /// Requires.NotNull before sending and reports warnings in the same dialog as the session
        /// form.
        /// </summary>
        private async Task InicializarSetupArquivoVeiculo(Solribex.Dominio.Mensagens.ModuloCapacidade.Dados.IdentidadeDispositivo sessaoDoDispositivo)
        {
            Requires.NotNull(sessaoDoDispositivo, nameof(sessaoDoDispositivo));

            var avisoSimulador = await bus.Send(new AlterarSensorPosicaoArquivo(sessaoDoDispositivo, 50, string.Empty));

            if (avisoSimulador != AvisosComponenteSimulado.Nenhum)
            {
                await messageDialog.ShowAsync("Erro ao iniciar Simulador de Sensor de Posicao", avisoSimulador.ToString(), EventLevel.Error, MessageDialogResult.Ok);
            }
        }
        /// <summary>
        /// Sends the simulator command with a fixed network address that is not read from the
        /// device parameters, then reports any warnings in a dialog.
        /// </summary>
        private async Task InicializarSetupFlightGearVeiculo(SessaoDoDispositivo sessaoDoDispositivo)
        {
            Requires.NotNull(sessaoDoDispositivo, nameof(sessaoDoDispositivo));
            
            var avisoSimulador = await bus.Send(new AlterarSensorPosicaoFligthGear(sessaoDoDispositivo.Identidade.IdentidadeDispositivo, true, "192.168.1.43",true));

            if (avisoSimulador != AvisosComponenteSimulado.Nenhum)
            {
                await messageDialog.ShowAsync("Erro ao iniciar Simulador de Sensor de Posicao FligthGear", avisoSimulador.ToString(), EventLevel.Error, MessageDialogResult.Ok);
            }
        }
        /// <summary>
        /// Precise variant. Its command takes one argument fewer than the normal one and uses the
        /// same fixed address.
        /// </summary>
        private async Task InicializarSetupFlightGearVeiculoPreciso(SessaoDoDispositivo sessaoDoDispositivo)
        {
            Requires.NotNull(sessaoDoDispositivo, nameof(sessaoDoDispositivo));

            var avisoSimulador = await bus.Send(new AlterarSensorPosicaoPrecisoFligthGear(sessaoDoDispositivo.Identidade.IdentidadeDispositivo, true, "192.168.1.43"));

            if (avisoSimulador != AvisosComponenteSimulado.Nenhum)
            {
                await messageDialog.ShowAsync("Erro ao iniciar Simulador de Sensor de Posicao FligthGear", avisoSimulador.ToString(), EventLevel.Error, MessageDialogResult.Ok);
            }
        }
        /// <summary>
        /// Identity-based start used by the device-application overload. It reports warnings with a
        /// dialog whose title ends in a colon and a space.
        /// </summary>
        private async Task InicializarSetupFlightGearVeiculo(Solribex.Dominio.Mensagens.ModuloCapacidade.Dados.IdentidadeDispositivo sessaoDoDispositivo)
        {
            Requires.NotNull(sessaoDoDispositivo, nameof(sessaoDoDispositivo));

            var avisoSimulador = await bus.Send(new AlterarSensorPosicaoPrecisoFligthGear(sessaoDoDispositivo, true, "192.168.1.43"));

            if (avisoSimulador != AvisosComponenteSimulado.Nenhum)
            {
                await messageDialog.ShowAsync("Erro ao iniciar Simulador de Sensor de Posicao FligthGear: ", avisoSimulador.ToString(), EventLevel.Error, MessageDialogResult.Ok);
            }
        }
    }
}
