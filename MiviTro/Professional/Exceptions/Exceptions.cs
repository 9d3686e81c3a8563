using System;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;
using MiviTro.Render;
using MiviTro.Actions;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Geometry;
using MiviTro.Professional;
using MiviTro.Professional.Utilities;
using MiviTro.WinMessages;
using MiviTro.Professional.Dialogs;

namespace MiviTro.Professional.Exceptions
{
    /// <summary>
    /// Thrown when user press a cancel button
    /// </summary>
    public sealed class UserCancelException : Exception
    {
        /// <summary>
        /// This method test progress meter for a defined cancel keyboard status
        /// </summary>
        /// <param name="Progress">the progress instance object to test</param>
        /// <param name="CancelActionKey">the keyboard key function</param>
        public static void TestThrowUserCancel(ProgressMeter Progress, System.Windows.Forms.Keys CancelActionKey)
        {
            // A missing progress meter means there is nothing to cancel, so the check does
            // nothing.
            if (Progress == null)
                return;
            // The key state is polled at the moment of the call, so long loops must call this
            // repeatedly for cancellation to respond.
            if (MessageManager.IsKeyPressed(IntPtr.Zero, CancelActionKey))
            {
                // The meter is stopped before throwing so the progress display does not stay open
                // after the job is aborted.
                Progress.stop();
                throw new UserCancelException(Progress.JobDescription);
            }
        }

        /// <summary>
        /// This constructor re-initialize the base arg
        /// </summary>
        /// <param name="Message">The custom message</param>
        public UserCancelException(string Message)
            : base(GlobalizedDictionary.Dictionary[Message])
        {

        }
    }

    /// <summary>
    /// Thrown when user set false an argument in a method.
    /// </summary>
    public sealed class vdArgumentException : Exception
    {
        /// <summary>
        /// This constructor initialize the base argument.
        /// </summary>
        /// <param name="Message">The custom message.</param>
        public vdArgumentException(string Message)
            : base(GlobalizedDictionary.Dictionary[Message])
        {
        }
    }

    /// <summary>
    /// Thrown when user set a table name wrong
    /// </summary>
    public sealed class InvalidTableNameException : Exception
    {
        /// <summary>
        /// Checks that the name is not empty or white space
        /// </summary>
        /// <param name="name">the name to test</param>
        /// <returns>true if the name is vaild</returns>
        public static bool IsTableNameValid(string name)
        {
            // Whitespace-only names are rejected. A null name throws instead of returning false.
            return (name.Trim().Length > 0);
        }

        /// <summary>
        /// Init the base exception
        /// </summary>
        public InvalidTableNameException()
            :base(GlobalizedDictionary.Dictionary["Invalid Table name"])
        {
        }
    }

    /// <summary>
    /// Thrown when user set a wrong property value
    /// </summary>
    public sealed class InvalidPropertyValueException : Exception
    {
        /// <summary>
        /// initilialize base exceptions
        /// </summary>
        /// <param name="currentmethod"></param>
        public InvalidPropertyValueException(string currentmethod)
            :base(GlobalizedDictionary.Dictionary["Invalid property value in "] +GlobalizedDictionary.Dictionary[currentmethod] + " " + GlobalizedDictionary.Dictionary["property"])
        {
        }
    }

    /// <summary>
    /// Thrown when user set a vacus or inc an argument in a method
    /// </summary>
    public sealed class vdGeneralException : Exception
    {
        /// <summary>
        /// assign base exceptions
        /// </summary>
        /// <param name="message"></param>
        public vdGeneralException( string message )
            : base( GlobalizedDictionary.Dictionary[ message ] )
        {
        }
    }

}
