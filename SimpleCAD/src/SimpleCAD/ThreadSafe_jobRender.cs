/*
 * Renders the active layout of a document to several bitmap files in parallel on the .NET thread
 * pool. Test refreshes the layout's render properties once, then queues one job object per output
 * file. Each job keeps its own file name and a reference to the shared layout. Render draws the
 * layout into a new bitmap, saves it, and drops the layout reference.
 */
using System;
using System.Threading;
using System.Drawing;

using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Constants;
using MiviTro.Actions;
using MiviTro.Render.OpenGL;

namespace SimpleCAD
{
    class ThreadSafe_jobRender
    {
        private vdLayout mLayout;
        private String mImageFileName;

        public static void Test(vdDocument document)
        {
            vdLayout layOut = document.ActiveLayOut;

            layOut.Render.UpdateProperties();
          
            // Requests a pool of exactly 10 worker and 10 I/O threads, so of the 16 jobs queued
            // below, up to 10 run at once and the rest wait.
            ThreadPool.SetMinThreads(10, 10);
            ThreadPool.SetMaxThreads(10, 10);
            int threadsNum = 16;
            for (int i = 0; i < threadsNum; i++)
            {
                // Gives each job its own file, numbered from 0.bmp to 15.bmp.
                String filename = @"D:\Trampa\Trampa2\" + i.ToString() + ".bmp";
                ThreadSafe_jobRender rri = new ThreadSafe_jobRender(filename, layOut);
                ThreadPool.QueueUserWorkItem(new WaitCallback(rri.Render), i);
            }
        }

        public ThreadSafe_jobRender(String ImageFileName, vdLayout layout)
        {
            mLayout = layout;
            mImageFileName = ImageFileName;
        }

        /// <summary>
        /// Called by each execution thread.  This method needs to be declared the same as WaitCallback.
        /// </summary>
        /// <param name="threadContext">Information about the execution thread.</param>
        public void Render(Object threadContext)
        {
            if (mLayout == null)
                return;

            // The bitmap takes the size of the layout's current render surface, and the same width
            // and height are passed to RenderToGraphics.
            Bitmap bitmap = new Bitmap(mLayout.Render.Width, mLayout.Render.Height);
            Graphics gr = Graphics.FromImage(bitmap);            
            mLayout.RenderToGraphics(gr, mLayout.Render.ClipBounds.ToBox(), bitmap.Width, bitmap.Height);
            gr.Dispose();
            bitmap.Save(mImageFileName);
            bitmap.Dispose();
            // Clearing the layout makes any later call on this instance return at the null check,
            // so each job renders only once.
            mLayout = null;
        }
    }
}
