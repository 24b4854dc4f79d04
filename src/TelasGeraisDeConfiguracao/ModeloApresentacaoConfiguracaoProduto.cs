/*
 * A view model that configures one product from a polygon shape with up to five numeric columns.
 * Assigning a shape fills the list of columns that are nonzero in every polygon and selects the
 * column stored on the shape. Changing the selected column name recomputes the column's maximum,
 * minimum, mean and area-weighted total, plus a bounding rectangle in UTM metres.
 * ValidarDistanciaMetros depends on that rectangle, so it returns 0 until CalcularValores has run
 * with the shape, column name and Zona all set.
 */
using PropertyChanged;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Solribex.Mathematics.Model.Geo2D;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados;
using Solribex.Mathematics.Model.Geographic;
using Rectangle2D = Solribex.Mathematics.Model.Geometry.DoublePrecision.Rectangle2D;
using Point2D = Solribex.Mathematics.Model.Geometry.DoublePrecision.Point2D;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao
{
    /// <summary>
    /// The PropertyChanged weaver raises change notifications for each auto-property and calls the
    /// matching On...Changed methods below when a property's value changes.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class ModeloApresentacaoConfiguracaoProduto
    {
        /// <summary>
        /// Holds the column names offered for selection. It is rebuilt on each shape assignment and
        /// emptied when the shape is cleared.
        /// </summary>
        public ObservableCollection<string> ColumnasMapaProduto { get; } = [];

        /// <summary>
        /// This UTM zone is used to project the geographic polygons into metres. CalcularValores
        /// does nothing while it is null.
        /// </summary>
        public UtmZoneRelative Zona { get; set; }
        public ColunaSelecionada ColumnaSelecionadaProduto { get; set; }
        public string NomeDoProduto { get; set; } = string.Empty;
        public InformacaoShapePoligono InformacaoShapePoligono { get; set; }

        public float Dose { get; set; }
        public string ColumnaSelecionadaMapaProduto { get; set; }
        public float MaximaProduto { get; set; }
        public float MinimaProduto { get; set; }
        public float MediaProduto { get; set; }
        public float TotalProduto { get; set; }
        public bool Alterado { get; set; }
        /// <summary>
        /// Holds the bounding box, in metres, of all the shape's polygons. It is null until the
        /// first calculation and is reset to null when the shape is cleared.
        /// </summary>
        public Rectangle2D? Limites { get; set; }

        public void CalcularValores()
        {
            if (InformacaoShapePoligono == null)
                return;

            if (ColumnaSelecionadaMapaProduto == null)
                return;

            if (Zona == null)
                return;

            // An unknown name gives -1, which is clamped to 0, so column 1 is used. For example, a
            // name missing from the shape still reads Coluna1 values.
            int index = Array.IndexOf(new[] { InformacaoShapePoligono.NomeColuna1, InformacaoShapePoligono.NomeColuna2, InformacaoShapePoligono.NomeColuna3,
                InformacaoShapePoligono.NomeColuna4, InformacaoShapePoligono.NomeColuna5 }, ColumnaSelecionadaMapaProduto);
            index = Math.Max(index, 0);

            ColumnaSelecionadaProduto = index switch
            {
                0 => ColunaSelecionada.Coluna1,
                1 => ColunaSelecionada.Coluna2,
                2 => ColunaSelecionada.Coluna3,
                3 => ColunaSelecionada.Coluna4,
                4 => ColunaSelecionada.Coluna5,
                _ => ColunaSelecionada.Coluna0
            };

            var valores = InformacaoShapePoligono.Poligonos.Select(p => index switch
            {
                0 => p.Coluna1,
                1 => p.Coluna2,
                2 => p.Coluna3,
                3 => p.Coluna4,
                4 => p.Coluna5,
                _ => 0,
            }).ToList();

            // These aggregates throw if the shape has no polygons, because the sequence is empty.
            MaximaProduto = valores.Max();
            MinimaProduto = valores.Min();
            MediaProduto = valores.Average();

            // Writing the choice back to the shape lets a later reassignment of the same shape
            // restore this column.
            InformacaoShapePoligono.Coluna = ColumnaSelecionadaProduto;

            double areaHa = 0;
            const float MetrosQuadradosPorHa = 10000;
            float areaf = 0;
            double totalPoligono = 0;
            double totalSoma = 0;

            var poligonosEmMetros =
                InformacaoShapePoligono.Poligonos.Select(p =>
                {
                    var poligonoGeo = p.Poligono;
                    // The polygons keep the order of valores, so index i pairs each polygon's
                    // value with its area.
                    var poligono = UtmConversions.ToUtm(ref poligonoGeo, Zona);

                    return poligono.ToMetrePolygon();
                }).ToList();

            for (var i = 0; i <valores.Count; i++)
            {                
                areaf = poligonosEmMetros[index: i].Area().DoubleToFloat();

                // Polygons with a zero or negative value or area add nothing. For example, 25000
                // m² is 2.5 ha, and at a value of 120 that adds 300 to the total.
                if (valores[index: i] > 0 && areaf > 0)
                {
                    areaHa = areaf / MetrosQuadradosPorHa;
                    totalPoligono = areaHa * valores[index: i];
                    totalSoma += totalPoligono;
                }

            }

            TotalProduto = totalSoma.DoubleToFloat();

            // The variable names are swapped relative to the coordinates they hold. The Point2D
            // calls swap them back, so the corners come out as (min X, min Y) and (max X, max Y).
            double minXClosedLine = poligonosEmMetros.Min(polygon => polygon.PolyLine2D.Points.Select(p => p.Y).Min());
            double maxXClosedLine = poligonosEmMetros.Max(polygon => polygon.PolyLine2D.Points.Select(p => p.Y).Max());
            double minYClosedLine = poligonosEmMetros.Min(polygon => polygon.PolyLine2D.Points.Select(p => p.X).Min());
            double maxYClosedLine = poligonosEmMetros.Max(polygon => polygon.PolyLine2D.Points.Select(p => p.X).Max());

            Point2D boundsMinClosedLine = new Point2D(minYClosedLine, minXClosedLine);
            Point2D boundsMaxClosedLine = new Point2D(maxYClosedLine, maxXClosedLine);

            Limites = new Rectangle2D(ref boundsMinClosedLine, ref boundsMaxClosedLine);




        }

        /// <summary>
        /// Returns the distance in metres between the centre of Limites and the centre of the
        /// bounding box of the given shape's first polygon. It returns 0 when the shape or Limites
        /// is missing, and it throws if that shape has no polygons.
        /// </summary>
        public double ValidarDistanciaMetros(InformacaoShapePoligono informacaoShapePoligonoDistance)
        {
            if (informacaoShapePoligonoDistance == null)
                return 0;

            if (!Limites.HasValue)
                return 0;

            var centroideOne = Limites.Value.Centroid();

            var polygonConverted = informacaoShapePoligonoDistance.Poligonos[0].Poligono;

            var polygonConvertedUtm = UtmConversions.ToUtm(ref polygonConverted, Zona).ToMetrePolygon();

            double minXClosedLineDest = polygonConvertedUtm.PolyLine2D.Points.Select(p => p.Y).Min();
            double maxXClosedLineDest = polygonConvertedUtm.PolyLine2D.Points.Select(p => p.Y).Max();
            double minYClosedLineDest = polygonConvertedUtm.PolyLine2D.Points.Select(p => p.X).Min();
            double maxYClosedLineDest = polygonConvertedUtm.PolyLine2D.Points.Select(p => p.X).Max();

            Point2D boundsMinClosedLineDest = new Point2D(minYClosedLineDest, minXClosedLineDest);
            Point2D boundsMaxClosedLineDest = new Point2D(maxYClosedLineDest, maxXClosedLineDest);
            Rectangle2D posicaoLimites = new Rectangle2D(ref boundsMinClosedLineDest, ref boundsMaxClosedLineDest);
            var centroide = posicaoLimites.Centroid();

            return centroideOne.Distance(ref centroide);
        }

        /// <summary>
        /// Any change to the dose marks the configuration as modified.
        /// </summary>
        void OnDoseChanged()
        {
            Alterado = true;
        }

        /// <summary>
        /// Recomputes the statistics for the newly chosen column before flagging the configuration
        /// as modified.
        /// </summary>
        void OnColumnaSelecionadaMapaProdutoChanged()
        {
            CalcularValores();
            Alterado = true;
        }

        void OnInformacaoShapePoligonoChanged()
        {
            if (InformacaoShapePoligono == null)
            {
                // Clearing the name triggers its handler, but CalcularValores returns at once
                // because the shape is null.
                ColumnasMapaProduto.Clear();
                ColumnaSelecionadaMapaProduto = null;
                Limites = null;
                return;
            }

            
            ColumnasMapaProduto.Clear();

            // A column is offered only if every polygon has a nonzero value in it. With no
            // polygons, All returns true, so all five names are offered.
            if (InformacaoShapePoligono.Poligonos.All(x => x.Coluna1 != 0)) ColumnasMapaProduto.Add(InformacaoShapePoligono.NomeColuna1);
            if (InformacaoShapePoligono.Poligonos.All(x => x.Coluna2 != 0)) ColumnasMapaProduto.Add(InformacaoShapePoligono.NomeColuna2);
            if (InformacaoShapePoligono.Poligonos.All(x => x.Coluna3 != 0)) ColumnasMapaProduto.Add(InformacaoShapePoligono.NomeColuna3);
            if (InformacaoShapePoligono.Poligonos.All(x => x.Coluna4 != 0)) ColumnasMapaProduto.Add(InformacaoShapePoligono.NomeColuna4);
            if (InformacaoShapePoligono.Poligonos.All(x => x.Coluna5 != 0)) ColumnasMapaProduto.Add(InformacaoShapePoligono.NomeColuna5);

            // Coluna0 means no column has been chosen yet, so column 1 becomes the default and is
            // stored on the shape. Setting the name triggers CalcularValores when the name differs
            // from the previous one.
            switch (InformacaoShapePoligono.Coluna)
            {
                case ColunaSelecionada.Coluna0:
                    InformacaoShapePoligono.Coluna = ColunaSelecionada.Coluna1;
                    ColumnaSelecionadaMapaProduto = InformacaoShapePoligono.NomeColuna1;
                    break;

                case ColunaSelecionada.Coluna1:
                    ColumnaSelecionadaMapaProduto = InformacaoShapePoligono.NomeColuna1;
                    break;

                case ColunaSelecionada.Coluna2:
                    ColumnaSelecionadaMapaProduto = InformacaoShapePoligono.NomeColuna2;
                    break;

                case ColunaSelecionada.Coluna3:
                    ColumnaSelecionadaMapaProduto = InformacaoShapePoligono.NomeColuna3;
                    break;

                case ColunaSelecionada.Coluna4:
                    ColumnaSelecionadaMapaProduto = InformacaoShapePoligono.NomeColuna4;
                    break;

                case ColunaSelecionada.Coluna5:
                    ColumnaSelecionadaMapaProduto = InformacaoShapePoligono.NomeColuna5;
                    break;

                default:
                    break;
            }

            // Mirrors the shape's column into the enum property, including when the switch matched
            // no case.
            ColumnaSelecionadaProduto = InformacaoShapePoligono.Coluna;
            
        }
    }
}
