/*
 * Checks the base object types on their own: vdColor text, index and alpha handling, hex handles,
 * extended properties that follow a transform, cloning, a serializer round trip and type-and-label
 * filters. The undo tests check that steps are undone in reverse order and that a group stored
 * with StoreUndoGroup comes back whole when the redo stack is walked by hand. They also check that
 * undoing a group raises one OnUndoStoreValue report. The last test saves a document to a .vdml
 * file and reopens it to see that a color's material image is linked again.
 */
using System.Drawing;
using System.IO;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using Xunit;
using Activator = MiviTro.Serialize.Activator;

namespace Tests.Base
{
    public class BaseObjectsTests
    {
        [Fact]
        public void ColorTextAndIndexesRoundTrip()
        {
            vdColor c = new vdColor();
            // A new color starts as ByLayer.
            Assert.True(c.ByLayer);
            c.FromString("10,20,30");
            Assert.Equal(vdColor.ColorType.ByColor, c.ColorFlag);
            Assert.Equal("10,20,30", c.ToString());
            c.ColorIndex = 0;
            // Setting ColorIndex 0 yields pure red, yet OldColorIndex reports 1, so the two index
            // schemes differ by one here; ByBlock reports 256 below.
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), c.SystemColor.ToArgb());
            Assert.Equal(1, c.OldColorIndex);
            c.FromString("ByBlock");
            Assert.True(c.ByBlock);
            Assert.Equal(256, c.OldColorIndex);
            Assert.Equal(255, new vdPalette().Count);
        }

        [Fact]
        public void HandleReadsAndWritesHex()
        {
            vdHandle h = new vdHandle("1A");
            // Hex 1A is 1*16 + 10 = 26.
            Assert.Equal(26UL, h.Value);
            Assert.Equal("1A", h.ToStringValue());
            Assert.True(h.Equals(new vdHandle(26)));
        }

        [Fact]
        public void XPropertyFollowsTheTransformation()
        {
            vdXProperty p = new vdXProperty("pos", new gPoint(1, 2, 3));
            // With WorldSpacePosition the stored point is moved by Transformby, so a translation
            // of 10 in x turns (1,2,3) into (11,2,3).
            p.TransformID = vdXProperty.TransformationType.WorldSpacePosition;
            Matrix m = new Matrix();
            m.TranslateMatrix(10, 0, 0);
            p.Transformby(m);
            Assert.True(((gPoint)p.PropValue).AreEqual(new gPoint(11, 2, 3), 1e-9));
        }

        [Fact]
        public void CloneCopiesLabelAndXProperties()
        {
            vdLine line = new vdLine(new gPoint(0, 0, 0), new gPoint(1, 1, 0));
            line.Label = "wall";
            line.XProperties.Add("height", 2.5);
            vdLine copy = (vdLine)line.Clone(null);
            Assert.Equal("wall", copy.Label);
            Assert.Equal(2.5, (double)copy.XProperties["height"]);
            // The copy gets its own XProperties collection, so editing one figure's properties
            // does not change the other.
            Assert.NotSame(line.XProperties, copy.XProperties);
        }

        [Fact]
        public void ColorSavesAndReadsBack()
        {
            vdColor c = new vdColor(Color.FromArgb(128, 1, 2, 3));
            // WriteBegin, Serialize and WriteEnd run in that order, and the stream is taken out
            // before the writer is disposed.
            MemorySerializer writer = new MemorySerializer(0);
            writer.WriteBegin();
            writer.Serialize(c, null);
            writer.WriteEnd();
            MemoryStream ms = writer.ToMemoryStream();
            writer.Dispose();
            Activator activator = new Activator();
            // The activator must know the types of this assembly under the "MiviTro" prefix before
            // Read can rebuild a vdColor; Read returns a list whose first item is the color.
            activator.AddAssemplyTypes(typeof(vdColor).Assembly, "MiviTro");
            vdColor back = (vdColor)new MemoryDeSerializer(ms, activator).Read()[0];
            Assert.True(back.Equals(c));
            Assert.Equal(128, back.AlphaBlending);
        }

        [Fact]
        public void FilterMatchesTypeAndLabel()
        {
            vdLine line = new vdLine(new gPoint(0, 0, 0), new gPoint(1, 1, 0));
            line.Label = "a";
            vdFilterObject filter = new vdFilterObject();
            filter.Types.AddItem("vdLine");
            Assert.True(filter.Matches(line));
            // Once a label is required, the line with label "a" fails even though its type still
            // matches, so both lists must match.
            filter.Labels.AddItem("b");
            Assert.False(filter.Matches(line));
        }

        [Fact]
        public void DeleteAndReorderAreUndone()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            vdLine a = new vdLine(doc, new gPoint(0, 0, 0), new gPoint(1, 1, 0));
            vdLine b = new vdLine(doc, new gPoint(0, 0, 0), new gPoint(2, 1, 0));
            doc.Model.Entities.AddItem(a);
            doc.Model.Entities.AddItem(b);
            a.Deleted = true;
            // Passing false moves a behind b, so b becomes the first entity.
            doc.Model.Entities.ChangeOrder(a, false);
            Assert.Same(b, doc.Model.Entities[0]);
            // Undo runs in reverse: the first call restores the order, the second clears the
            // Deleted flag.
            doc.UndoHistory.Undo();
            Assert.Same(a, doc.Model.Entities[0]);
            doc.UndoHistory.Undo();
            Assert.False(a.Deleted);
        }

        [Fact]
        public void AnUndoneGroupIsRedoneWholeWhenTheRedoStackIsWalkedAsSimpleCadDoes()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            MiviTro.Professional.vdPrimaries.vdLayer lay = doc.Layers.Add("Walls");
            // The start and end markers bracket the two layer changes, so the single Undo below
            // reverts both.
            doc.UndoHistory.StoreUndoGroup(true, "g");
            lay.Lock = true;
            lay.On = false;
            doc.UndoHistory.StoreUndoGroup(false, "g");
            doc.UndoHistory.Undo();
            Assert.False(lay.Lock);
            int depth = 0;
            // The loop pops each redo entry, pushes the object's current value onto the undo stack
            // and then applies the stored value. Group markers add 1 for a false value and take 1
            // away for a true one. The first entry popped must be a marker that raises depth to 1,
            // and the loop stops when the matching marker brings it back to 0 or the stack
            // empties.
            doc.UndoHistory.IsInAction = true;
            do
            {
                MiviTro.Professional.UndoRedo.PropertyValue prop = doc.UndoHistory.RedoStackCollection.Pop();
                doc.UndoHistory.AddToStack(doc.UndoHistory.UndoStackCollection, false, prop.ObjectOfProperty, prop.PropertyName, prop.GetCurrentObjectPropertyValue(), false, true);
                prop.UpdateObjectPropertyValue(true, true);
                if (prop.ObjectOfProperty is MiviTro.Professional.UndoRedo.UndoGroup)
                    depth += (bool)prop.Value ? -1 : 1;
            } while (depth > 0 && doc.UndoHistory.RedoStackLength > 0);
            doc.UndoHistory.IsInAction = false;
            Assert.True(lay.Lock);
            Assert.False(lay.On);
            Assert.Equal(0, doc.UndoHistory.RedoStackLength);
            // The undo stack rebuilt by the loop must still work with the normal Undo and Redo
            // calls.
            doc.UndoHistory.Undo();
            Assert.False(lay.Lock);
            Assert.True(lay.On);
            Assert.False(lay.Deleted);
            doc.UndoHistory.Redo();
            Assert.True(lay.Lock);
            Assert.False(lay.On);
        }

        [Fact]
        public void UndoOfAGroupIsAnnouncedOnceAsVdfCadListensForIt()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            MiviTro.Professional.vdPrimaries.vdLayer lay = doc.Layers.Add("Walls");
            System.Collections.Generic.List<string> said = new System.Collections.Generic.List<string>();
            // The handler reports only while an undo is running and outside any open group, so the
            // changes inside the group add nothing and the group marker yields one line with its
            // description.
            doc.OnUndoStoreValue += delegate (object sender, bool isRedo, object propObject, string propName, object value, ref bool Cancel)
            {
                if (!doc.UndoHistory.IsInAction || doc.UndoHistory.GroupCount > 0) return;
                MiviTro.Professional.UndoRedo.UndoGroup ug = propObject as MiviTro.Professional.UndoRedo.UndoGroup;
                said.Add((isRedo ? "Undo " : "Redo ") + (ug != null ? ug.Description : propName));
            };
            doc.UndoHistory.StoreUndoGroup(true, "g");
            lay.Lock = true;
            lay.On = false;
            doc.UndoHistory.StoreUndoGroup(false, "g");
            // Reports raised while the group was stored are dropped, so only those from Undo are
            // checked.
            said.Clear();
            doc.UndoHistory.Undo();
            Assert.Equal(new[] { "Undo g" }, said.ToArray());
        }

        [Fact]
        public void AColorsMaterialImageComesBackFromAVdmlFile()
        {
            // A Guid makes the temp file name unique, and the finally block deletes the file even
            // when an assert fails.
            string file = Path.Combine(Path.GetTempPath(), "color_material_" + System.Guid.NewGuid().ToString("N") + ".vdml");
            try
            {
                vdDocument doc = new vdDocument();
                doc.New();
                vdLine line = new vdLine(doc, new gPoint(0, 0, 0), new gPoint(3, 3, 0));
                line.PenColor.MaterialImage = doc.Images.Add("brick");
                doc.Model.Entities.AddItem(line);
                Assert.True(doc.SaveAs(file));

                vdDocument doc2 = new vdDocument();
                Assert.True(doc2.Open(file));
                vdLine back = (vdLine)doc2.Model.Entities[0];
                Assert.NotNull(back.PenColor.MaterialImage);
                // After Open, the color points to the very image held in doc2's Images, found by
                // its name "brick", not to a separate copy.
                Assert.Same(doc2.Images.FindName("brick"), back.PenColor.MaterialImage);
            }
            finally
            {
                if (File.Exists(file)) File.Delete(file);
            }
        }
    }
}
