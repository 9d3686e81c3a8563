/*
 * Offers one static check that takes a document and a command string and reports false for every
 * command.
 */
using System;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdCollections;
using MiviTro.Actions;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Generics;
using MiviTro.Professional.Components;

namespace MiviTro.Professional.Actions
{
    public static class CommandAsyncTest
    {
        public static bool test (vdDocument document, string command)
        {
            // A null command throws NullReferenceException here, so callers must pass a non-null
            // string.
            command = command.ToLower();
            return false;
        }
    }
}
