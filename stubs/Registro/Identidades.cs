// Stand-in for the terminal registry's identities (devices, apps, application types, controller types, jobs, sessions).
namespace Solribex.Dominio.Mensagens.ModuloCapacidade.Dados
{
    public sealed record IdentidadeDispositivo(int Valor = 1)
    {
        public static readonly IdentidadeDispositivo Nenhum = new(0);
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados
{
    public sealed record IdentidadeAplicativo(int Valor);
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos
{
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;

    public static class FabricaIdentidadeAplicativo
    {
        public static readonly IdentidadeAplicativo Spreader = new(4);
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados
{
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;

    public sealed record IdentidadeConfiguracaoAplicativo(IdentidadeAplicativo IdentidadeAplicativo, int Valor);
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados
{
    public sealed record IdentidadeTipoAplicacao(int Valor)
    {
        public static readonly IdentidadeTipoAplicacao Fertil = new(3);
    }
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.TiposAplicacao
{
    using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;

    public static class FabricaIdentidadeTipoAplicacao
    {
        public static IdentidadeTipoAplicacao Fertil => IdentidadeTipoAplicacao.Fertil;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados
{
    using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;

    public sealed record IdentidadeTipoControlador(IdentidadeTipoAplicacao IdentidadeTipoAplicacao, int Valor)
    {
        public IdentidadeTipoControlador() : this(new IdentidadeTipoAplicacao(0), 0)
        {
        }
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados
{
    using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;

    public sealed class IdentidadeTrabalho(IdentidadeDispositivo identidadeDispositivo, int valor) : IEquatable<IdentidadeTrabalho>
    {
        public IdentidadeTrabalho() : this(IdentidadeDispositivo.Nenhum, 0)
        {
        }

        public IdentidadeDispositivo IdentidadeDispositivo => identidadeDispositivo;

        public int Valor => valor;

        public IdentidadeTrabalho Clone() => new(identidadeDispositivo, valor);

        public bool Equals(IdentidadeTrabalho? outra) => outra is not null && outra.IdentidadeDispositivo == IdentidadeDispositivo && outra.Valor == Valor;

        public override bool Equals(object? obj) => Equals(obj as IdentidadeTrabalho);

        public override int GetHashCode() => HashCode.Combine(IdentidadeDispositivo, Valor);

        public static bool operator ==(IdentidadeTrabalho? a, IdentidadeTrabalho? b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(IdentidadeTrabalho? a, IdentidadeTrabalho? b) => !(a == b);
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.TrabalhosPorAplicacao.Dados
{
    using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
    using Solribex.Maquina.Mensagens.ModuloControlador.TiposAplicacao.Dados;

    public sealed class IdentidadeTrabalhoPorAplicacao(IdentidadeTrabalho identidadeTrabalho, IdentidadeTipoAplicacao identidadeTipoAplicacao)
        : IEquatable<IdentidadeTrabalhoPorAplicacao>
    {
        public IdentidadeTrabalho IdentidadeTrabalho => identidadeTrabalho;

        public IdentidadeTipoAplicacao IdentidadeTipoAplicacao => identidadeTipoAplicacao;

        public IdentidadeTrabalhoPorAplicacao Clone() => new(identidadeTrabalho.Clone(), identidadeTipoAplicacao);

        public bool Equals(IdentidadeTrabalhoPorAplicacao? outra) =>
            outra is not null && outra.IdentidadeTrabalho == IdentidadeTrabalho && outra.IdentidadeTipoAplicacao == IdentidadeTipoAplicacao;

        public override bool Equals(object? obj) => Equals(obj as IdentidadeTrabalhoPorAplicacao);

        public override int GetHashCode() => HashCode.Combine(IdentidadeTrabalho, IdentidadeTipoAplicacao);
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados
{
    using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;

    public sealed record IdentidadeSessaoDoDispositivo(IdentidadeDispositivo IdentidadeDispositivo, int Valor)
    {
        public IdentidadeSessaoDoDispositivo() : this(IdentidadeDispositivo.Nenhum, 0)
        {
        }
    }
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Clientes.Dados
{
    public sealed record IdentidadeCliente(int Valor);
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Operadores.Dados
{
    public sealed record IdentidadeOperador(int Valor);
}

namespace Solribex.Maquina.Mensagens.ModuloCapacidade.Veiculos.Dados
{
    public sealed record IdentidadeVeiculo(int Valor);
}
