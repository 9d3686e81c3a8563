using System;
using System.ComponentModel;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.vdPrimaries
{
	/// <summary>
	/// Stands in for a saved figure whose type (CustomType) can't be created: it keeps the fields it
	/// was read with, to write them back, and draws the figures found among them.
	/// </summary>
	public class vdProxyFigure : vdFigure
	{
		string mCustomType = "";
		vdXProperties mProxyProperties = new vdXProperties();
		vdEntities mDrawEntities = new vdEntities();

		public vdProxyFigure()
		{
		}

		/// <summary>The name of the type the saved figure had.</summary>
		[Browsable(false)]
		public string CustomType
		{
			get { return mCustomType; }
			set { mCustomType = value; }
		}

		/// <summary>The figures stored in the fields of the saved figure; they are what is drawn.</summary>
		[Browsable(false)]
		public vdEntities DrawEntities
		{
			get { return mDrawEntities; }
		}

		public override vdRender.DrawStatus Draw(vdRender render)
		{
			vdRender.DrawStatus res = base.Draw(render);
			if (res == vdRender.DrawStatus.Successed)
			{
				foreach (vdFigure fig in mDrawEntities)
					if (fig.Draw(render) == vdRender.DrawStatus.Break) break;
				res = render.StatusDraw;
			}
			AfterDraw(render);
			return res;
		}

		public override Box BoundingBox
		{
			get
			{
				Box box = new Box();
				foreach (vdFigure fig in mDrawEntities)
					box.AddBox(fig.BoundingBox);
				return box;
			}
		}

		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);
			foreach (vdXProperty pr in mProxyProperties)
				serializer.Serialize(pr.PropValue, pr.Name);
		}

		/// <summary>Fields the figure does not know are kept by name; figures among them are drawn.</summary>
		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (base.DeSerialize(deserializer, fieldname, value)) return true;
			vdXProperty pr = mProxyProperties.Add(fieldname);
			pr.PropValue = value;
			if (value is vdFigure)
				mDrawEntities.AddItem((vdFigure)value);
			else if (value is vdEntities)
			{
				foreach (vdFigure fig in (vdEntities)value)
					mDrawEntities.AddItem(fig);
			}
			return true;
		}
	}
}
