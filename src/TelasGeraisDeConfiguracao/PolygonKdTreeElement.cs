/*
 * Wraps a polygon as an indexable point placed at its centroid and tagged with a numeric id.
 */
using System.Diagnostics;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.TelasGeraisDeConfiguracao;

internal sealed class PolygonKdTreeElement : Point2DIndexable
{
	private Point2D position;
	private uint id;

	public PolygonKdTreeElement(Polygon2D polygon, uint id)
	{
		// The assert runs only in debug builds; release builds call Centroid() on an empty polygon
		// unchecked.
		Debug.Assert(polygon.PolyLine2D.Points.Count > 0, "Poligono vazio");
		var point = polygon.Centroid();
		this.position = point;
		this.id = id;
	}

	public uint ID => this.id;

	public override Point2D Position => this.position;
}
