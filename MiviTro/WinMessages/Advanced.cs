/*
 * Gives code access to the user32 message queue so it can check or drain pending window messages,
 * and adds a sectioned item loop and a nested progress calculator. On Windows the queue helpers
 * call PeekMessage, PostMessage, TranslateMessage and DispatchMessage directly. Elsewhere they use
 * a private IMessageFilter, which is installed, pumped once through Application.DoEvents and then
 * removed. ObjectForId.Evaluate_For walks items in sections, using a delegate loaded once by
 * reflection when one is found and a plain sequential loop otherwise. ProgressMeterProps turns a
 * meter value into an overall percentage by scaling it through its chain of owners.
 */
using System;
using System.Runtime.InteropServices;

using System.Drawing;
using System.Drawing.Imaging;

using System.IO;
using System.Reflection;
using MiviTro.Generics;
using MiviTro.Serialize;
using MiviTro.Render;
using System.Windows.Forms;
using MiviTro.Professional.Utilities;


namespace MiviTro.WinMessages
{
  [System.Security.SuppressUnmanagedCodeSecurity]
  public static class MessageManager
  {
    #region operators

    private const string USER32DLL = "user32";

    [DllImport(USER32DLL, SetLastError = false, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public static extern bool WaitMessage();

    [DllImport(USER32DLL, SetLastError = false, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public static extern System.Int32 RegisterWindowMessage(System.String msg);

    [DllImport(USER32DLL, SetLastError = false, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public static extern bool TranslateMessage([System.Runtime.InteropServices.InAttribute()] ref MSG msg);


    [DllImport(USER32DLL, SetLastError = false, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public static extern System.IntPtr DispatchMessage([System.Runtime.InteropServices.InAttribute()] ref MSG msg);


    [DllImport(USER32DLL, SetLastError = false, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public static extern bool PeekMessage([In, Out]ref MSG msg, System.IntPtr hwnd, System.Int32 msgMin, System.Int32 msgMax, System.Int32 remove);

    [DllImport(USER32DLL, EntryPoint = "PostMessage", CharSet = CharSet.Auto, SetLastError = false)]
    public static extern bool PostMessage(System.IntPtr hwnd, int msg, System.IntPtr wparam, System.IntPtr lparam);

    /// <summary>
    /// Packs a into the low 16 bits and b into the high 16 bits; casting through ushort stops a
    /// negative a from sign-extending over b. Example: a = -1, b = 2 gives 0x0002FFFF.
    /// </summary>
    public static int MakeInt32(short a, short b)
    {
      return (((int)(ushort)a) | ((int)((ushort)b) << 16));
    }
    /// <summary>
    /// Returns the low 16 bits as a signed value, so 0x0001FFFF gives -1, not 65535.
    /// </summary>
    public static int LOWORD(int l)
    {
      return ((short)((l) & 0xffff));
    }

    /// <summary>
    /// Shifts the high word down, masks it and reinterprets it as signed; 0xFFFE0000 gives -2.
    /// </summary>
    public static int HIWORD(int l)
    {
      return ((short)((l >> 16) & 0xffff));
    }
    /// <summary>
    /// Splits lParam into a signed 16-bit x (low word) and y (high word), so coordinates left of or
    /// above the origin stay negative; lParam 0x00140010 gives (16, 20).
    /// </summary>
    public static System.Drawing.Point MousePositionFromLParam(System.IntPtr LParam)
    {
      return new System.Drawing.Point((int)(short)LParam.ToInt64(), (int)(short)((LParam.ToInt64() >> 16) & 0xffff));
    }
    /// <summary>
    /// Builds a WinForms Message and offers it to the registered application filters first; if one
    /// swallows it, nothing is dispatched. Otherwise, and only on Windows, the message is
    /// translated (producing character messages from key messages) and then dispatched to its
    /// window procedure.
    /// </summary>
    public static void TranslateAndDispatchMessage(ref MSG msg)
    {
      System.Windows.Forms.Message m = System.Windows.Forms.Message.Create(msg.hwnd, msg.message, msg.wParam, msg.lParam);
      if (System.Windows.Forms.Application.FilterMessage(ref m)) return; 
     
      if (Kernel32.IsWindowsPlatform)
      {
        TranslateMessage(ref msg);
        DispatchMessage(ref msg);
      }
    }
    /// <summary>
    /// Returns 0 off Windows without calling user32; 0 is also what RegisterWindowMessage returns
    /// on failure.
    /// </summary>
    public static int vdRegisterWindowMessage(string msg)
    {
      if (!Kernel32.IsWindowsPlatform) return 0;
      return RegisterWindowMessage(msg);
    }

    #endregion operators
    /// <summary>
    /// With Win32API, the loop removes (remove flag 1) each queued message for the window in the
    /// msgMin..msgMax range. It stops when the range is empty or right after a WM_PAINT has been
    /// removed. Without Win32API, the filter path pumps the queue once and swallows matching
    /// messages as they pass.
    /// </summary>
    public static void ClearMessageQue(bool Win32API, IntPtr WindowHandle, int msgMin, int msgMax)
    { 
      if (!Win32API) 
      {
        vdMessageFilter.ClearMessageQue(WindowHandle, msgMin, msgMax);
        return;
      }
      MSG msg = new MSG();
      while(PeekMessage(ref msg, WindowHandle, msgMin, msgMax, 1) && msg.message != (int)Messages.WM_PAINT);
    }
    /// <summary>
    /// Reports whether nothing pending should break the caller's work, and None short-circuits to
    /// true. On Windows the first queued message for any window is removed. Timers and hover count
    /// as no input and stay removed. So does paint under ActionDraw, and so does a move over
    /// WindowHandle with zero wParam under ActionDraw. Any other message is reposted and false is
    /// returned.
    /// </summary>
    public static bool IsMessageQueEmpty(IntPtr WindowHandle, BreakMessageMethod brMethod)
    {
      if (brMethod == BreakMessageMethod.None) return true; 

      if (!Kernel32.IsWindowsPlatform) return vdMessageFilter.IsMessageQueEmpty(WindowHandle, brMethod);

      MSG msg = new MSG();
      if (PeekMessage(ref msg, IntPtr.Zero, 0, 0, 1))
      {
        switch (msg.message)
        {
          case 0x0113://WM_TIMER 
            return true;
          case 0x0118://WM_SYSTIMER
            return true;
          case 0x02A1://WM_MOUSEHOVER 
            return true;
          case 0x000F://WM_PAINT 
            if (brMethod == BreakMessageMethod.ActionDraw) return true;
            break;
          case 0x0200://WM_MOUSEMOVE
            if (brMethod == BreakMessageMethod.ActionDraw && msg.hwnd == WindowHandle && msg.wParam == IntPtr.Zero) return true;
            break;
        }
        // Puts the removed message back at the end of the queue so that reporting it as pending
        // does not lose it.
        PostMessage(msg.hwnd, msg.message, msg.wParam, msg.lParam);
        return false;
      }
      return true;
    }
    /// <summary>
    /// Peeks without removing (remove flag 0) at the first WM_KEYDOWN queued for the window and
    /// reports whether its virtual key equals key. Only that first key-down is compared, and
    /// Keys.None always gives false.
    /// </summary>
    public static bool IsKeyPressed(IntPtr WindowHandle, Keys key)
    {
      if (key == Keys.None) return false;
      MSG msg = new MSG();
      if (PeekMessage(ref msg, WindowHandle, 0x0100, 0x0100, 0))
      {
        if ( ((IntPtr)msg.wParam).ToInt32() == key.GetHashCode()) return true;
      }
      return false;
    }
    //https://msdn.microsoft.com/en-us/library/ms724429(VS.85).aspx
    public static OperatingSystemEnum GetOperatingSystem()
    {
      // Maps Environment.OSVersion to the enum: on the Win32Windows platform by minor version, on
      // Win32NT by major and then minor version. Any other platform or unmatched version gives
      // Uknown.
      OperatingSystem os = Environment.OSVersion;
      Version vs = os.Version;
      if (os.Platform == PlatformID.Win32Windows)
      {
        switch (vs.Minor)
        {
          case 0: return OperatingSystemEnum._95;
          case 10: if (vs.Revision.ToString() == "2222A") return OperatingSystemEnum._98SE; else return OperatingSystemEnum._98;
          case 90: return OperatingSystemEnum.Me;
        }
      } else if (os.Platform == PlatformID.Win32NT)
      {
        switch (vs.Major)
        {
          case 3: return OperatingSystemEnum.NT351;
          case 4: return OperatingSystemEnum.NT4;
          case 5: if (vs.Minor == 0) return OperatingSystemEnum._2000; else return OperatingSystemEnum.XP;
          // For major 6, every minor above 2 is reported as _81, so 6.3 gives _81.
          case 6: if (vs.Minor == 0) return OperatingSystemEnum.VISTA; else
            if (vs.Minor == 1) return OperatingSystemEnum._7; else
              if (vs.Minor == 2) return OperatingSystemEnum._8; else
                return OperatingSystemEnum._81;
          // Only NT major versions 3 to 6 and 10 are recognised; any other major falls through to
          // Uknown.
          case 10: return OperatingSystemEnum._10;
         
        }
      }
      return OperatingSystemEnum.Uknown; 
    }

    #region Enums
    /// <summary>
    /// Flags that select how pending messages break work. Only None and ActionDraw are tested by
    /// the queue checks here, so All behaves like any other value that is neither of them.
    /// </summary>
    [ComVisible(true)]
    public enum BreakMessageMethod
    {
      None = 0,
      All = 0x2,
      ActionDraw = 0x4,
      // the ways the actions and renders name when a pending message breaks a drawing: all of
      // them break on any message as All does, UserUnBreak breaks on none as None does
      UserUnBreak = None,
      MessageQue = 0x8,
      AnyMessage = 0x10,
      PostMessage = 0x20,
      UserBreak = 0x40,
      FromStartDraw = 0x80,
      FromEndDraw = 0x100,
      Gdi = 0x200,
      Gfx = 0x400,
      /// <summary>
      /// Combines the two bits: 0x200 | 0x400 = 0x600.
      /// </summary>
      Both = Gdi | Gfx,
      OnPanZoom = 0x800,
      OnPeakPaintMessage = 0x1000,
      OnPaint = 0x2000,
      eHandle = 0x4000,
      CUSTOM_MESSAGE_HANDLING = 0x8000,
      THROW_VDEXCEPTION2 = 0x10000,
    }
    public enum OperatingSystemEnum
    {
      _95 = 0,
      _98SE = 1,
      _98 = 2,
      Me = 3,
      NT351 = 4,
      NT4 = 5,
      _2000 = 6,
      XP = 7,
      VISTA = 8,
      _7 = 9,
      _8 = 10,
      _81 = 11,
      _10 = 12,
      Uknown = 13
    }
    /// <summary>
    /// Several names share a value (WM_KEYFIRST and WM_KEYDOWN are both 0x0100, WM_MOUSEFIRST and
    /// WM_MOUSEMOVE both 0x0200). The FIRST/LAST pairs bound the range tests in MSG and in the
    /// filter.
    /// </summary>
    public enum Messages
    {
      WM_NONE = 0x0000,
      WM_SIZE = 0x0005,
      WM_NCDESTROY = 0x0082,
      WM_PAINT = 0x000F,
      WM_PRINT = 0x0317,
      WM_PRINTCLIENT = 0x0318,
      WM_DESTROY = 0x0002,
      WM_CHILDACTIVATE = 0x0022,
      WM_SETFOCUS = 0x0007,
      WM_KEYFIRST = 0x0100,
      WM_KEYLAST = 0x0109,
      WM_KEYDOWN = 0x0100,
      WM_KEYUP = 0x0101,
      WM_CHAR = 0x0102,
      WM_QUIT = 0x0012,
      WM_MOUSEMOVE = 0x0200,
      WM_LBUTTONDOWN = 0x0201,
      WM_LBUTTONUP = 0x0202,
      WM_LBUTTONDBLCLK = 0x0203,
      WM_RBUTTONDOWN = 0x0204,
      WM_RBUTTONUP = 0x0205,
      WM_RBUTTONDBLCLK = 0x0206,
      WM_MBUTTONDOWN = 0x0207,
      WM_MBUTTONUP = 0x0208,
      WM_MBUTTONDBLCLK = 0x0209,
      WM_CLOSE = 0x0010,
      WM_TIMER = 0x0113,
      WM_MOUSEHOVER = 0x2A1,
      WM_MOUSEFIRST = 0x0200,
      WM_MOUSELAST = 0x020E,
      WM_MOUSELEAVE = 0x2A3,
      WM_NCMOUSEMOVE = 0x00A0,
      WM_GETDLGCODE = 0x0087,
      WM_WINDOWPOSCHANGING = 0x0046,
      WM_WINDOWPOSCHANGED = 0x0047,
      WM_SYSTIMER = 0x0118,
      WM_NCPAINT = 0x0085,
      WM_ERASEBKGND = 0x0014,
      WM_IME_SETCONTEXT = 0x0281,
      WM_IME_NOTIFY = 0x0282,
      WM_IME_CONTROL = 0x0283,
      WM_IME_COMPOSITIONFULL = 0x0284,
      WM_IME_SELECT = 0x0285,
      WM_IME_CHAR = 0x0286,
      WM_IME_REQUEST = 0x0288,
      WM_IME_KEYDOWN = 0x0290,
      WM_IME_KEYUP = 0x0291,
      WM_IME_STARTCOMPOSITION = 0x010D,
      WM_IME_ENDCOMPOSITION = 0x010E,
      WM_IME_COMPOSITION = 0x010F,
      WM_IME_KEYLAST = 0x010F
    }
    public enum MouseKeyStates
    {
      MK_LBUTTON = 0x0001,
      MK_RBUTTON = 0x0002,
      MK_SHIFT = 0x0004,
      MK_CONTROL = 0x0008,
      MK_MBUTTON = 0x0010
    }
    public enum OLEMISC
    {
      OLEMISC_RECOMPOSEONRESIZE = 0x00000001,
      OLEMISC_ONLYICONIC = 0x00000002,
      OLEMISC_INSERTNOTREPLACE = 0x00000004,
      OLEMISC_STATIC = 0x00000008,
      OLEMISC_CANTLINKINSIDE = 0x00000010,
      OLEMISC_CANLINKBYOLE1 = 0x00000020,
      OLEMISC_ISLINKOBJECT = 0x00000040,
      OLEMISC_INSIDEOUT = 0x00000080,
      OLEMISC_ACTIVATEWHENVISIBLE = 0x00000100,
      OLEMISC_RENDERINGISDEVICEINDEPENDENT = 0x00000200,
      OLEMISC_INVISIBLEATRUNTIME = 0x00000400,
      OLEMISC_ALWAYSRUN = 0x00000800,
      OLEMISC_ACTSLIKEBUTTON = 0x00001000,
      OLEMISC_ACTSLIKELABEL = 0x00002000,
      OLEMISC_NOUIACTIVATE = 0x00004000,
      OLEMISC_ALIGNABLE = 0x00008000,
      OLEMISC_SIMPLEFRAME = 0x00010000,
      OLEMISC_SETCLIENTSITEFIRST = 0x00020000,
      OLEMISC_IMEMODE = 0x00040000,
      OLEMISC_IGNOREACTIVATEWHENVISIBLE = 0x00080000,
      OLEMISC_WANTSTOMENUMERGE = 0x00100000,
      OLEMISC_SUPPORTSMULTILEVELUNDO = 0x00200000
    }
    public enum VirtualKeys
    {
      VK_LSHIFT = 0xA0,
      VK_RSHIFT = 0xA1,
      VK_LCONTROL = 0xA2,
      VK_RCONTROL = 0xA3,
      VK_LMENU = 0xA4,
      VK_RMENU = 0xA5,
      VK_SHIFT = 0x10,
      VK_CONTROL = 0x11,
      VK_MENU = 0x12,
      VK_PAUSE = 0x13,
      VK_CAPITAL = 0x14,
    }
    #endregion
    #region strucs
    /// <summary>
    /// Mirrors the native MSG fields, with the cursor point split into pt_x and pt_y, plus a Result
    /// slot that Create sets to zero. It is passed by ref to PeekMessage, TranslateMessage and
    /// DispatchMessage.
    /// </summary>
    public struct MSG
    {
      public static readonly MSG Empty = new MSG();
      /// <summary>
      /// Tolerance for Equals on mouse messages: coordinates match when they differ by less than 2,
      /// so 10 and 11 match but 10 and 12 do not.
      /// </summary>
      static int ActionMouseSensitivity = 2;
      public System.IntPtr hwnd;
      public int message;
      public System.IntPtr wParam;
      public System.IntPtr lParam;
      public int time;
      public int pt_x;
      public int pt_y;
      public System.IntPtr Result;

      /// <summary>
      /// Mixes the fields with a multiply-by-31 scheme; time and Result are left out.
      /// </summary>
      public override int GetHashCode()
      {
        int h = 0;
        h = h * 31 + hwnd.GetHashCode();
        h = h * 31 + message.GetHashCode();
        h = h * 31 + wParam.GetHashCode();
        h = h * 31 + lParam.GetHashCode();
        h = h * 31 + pt_x.GetHashCode();
        h = h * 31 + pt_y.GetHashCode();
        return h;
      }
      /// <summary>
      /// True for ids from WM_MOUSEFIRST 0x0200 through WM_MOUSELAST 0x020E inclusive.
      /// </summary>
      public bool IsMouseMessage { get { return (int)Messages.WM_MOUSEFIRST <= message && message <= (int)Messages.WM_MOUSELAST; } }
      /// <summary>
      /// Two messages are equal when window, id and wParam match. For mouse messages the point is
      /// then compared within ActionMouseSensitivity and lParam is ignored; otherwise lParam must
      /// match exactly. A non-MSG argument goes to the default value-type comparison.
      /// </summary>
      public override bool Equals(object obj)
      {
        if (obj is MSG)
        {
          MSG other = (MSG)obj;
          bool eq = ((IntPtr)hwnd) == other.hwnd &&
            message == other.message &&
            ((IntPtr)wParam) == other.wParam;

          if (!eq) return false;

          if (other.IsMouseMessage)
          {
            return pt_x > other.pt_x - ActionMouseSensitivity && pt_x < other.pt_x +ActionMouseSensitivity &&
              pt_y > other.pt_y -ActionMouseSensitivity && pt_y < other.pt_y +ActionMouseSensitivity;
          }
          return ((IntPtr)lParam == other.lParam);
        }
        return base.Equals(obj);
      }
      /// <summary>
      /// Fills only the window, the id and the two parameters; time and the point stay zero.
      /// </summary>
      public static MSG Create(IntPtr WindowHandle, int messageId, IntPtr WPARAM, IntPtr LPARAM)
      {
        MSG msg = new MSG();
        msg.hwnd = WindowHandle;
        msg.message = messageId;
        msg.wParam = WPARAM;
        msg.lParam = LPARAM;
        msg.Result = IntPtr.Zero;
        return msg;
      }
      public override string ToString()
      {
        return string.Format("{0},{1},{2},{3},{4}", message, hwnd, time, pt_x, pt_y);
      }
    }
    #endregion
    #region vdMessageFilter

    /// <summary>
    /// Used off Windows: each static entry creates a filter, installs it and lets
    /// Application.DoEvents pump the queue through it. It then removes the filter and returns true
    /// unless bPeek was set during the pump.
    /// </summary>
    private class vdMessageFilter : IMessageFilter
    {
      private BreakMessageMethod brMethod = BreakMessageMethod.All;
      private IntPtr WindowHandle = IntPtr.Zero;
      /// <summary>
      /// Set when a key message or a breaking mouse message passes during the pump. The clearing
      /// path never sets it, so ClearMessageQue here always returns true.
      /// </summary>
      bool bPeek = false;
      int msgMin;
      int msgMax;

      public static bool ClearMessageQue(IntPtr WindowHandle, int minmsg, int maxmsg)
      {
        vdMessageFilter filter = new vdMessageFilter();
        filter.msgMin = minmsg;
        filter.msgMax = maxmsg;
        filter.WindowHandle = WindowHandle;
        Application.AddMessageFilter(filter);
        Application.DoEvents();
        Application.RemoveMessageFilter(filter);
        return !filter.bPeek;
      }
      public static bool IsMessageQueEmpty(IntPtr WindowHandle, BreakMessageMethod brMethod)
      {
        vdMessageFilter filter = new vdMessageFilter();
        filter.brMethod = brMethod;
        filter.WindowHandle = WindowHandle;
        Application.AddMessageFilter(filter);
        Application.DoEvents();
        Application.RemoveMessageFilter(filter);
        return !filter.bPeek;
      }
      public bool PreFilterMessage(ref Message m)
      {
        // The clearing rules apply only when msgMin is positive and not above msgMax. A range
        // starting at 0, or the zero default left by IsMessageQueEmpty, uses the emptiness rules
        // instead.
        if (msgMin >0 && msgMax >= msgMin) return PreFilterMessage_ClearMessageQue(ref m);
        return PreFilterMessage_IsMessageQueEmpty(ref m);
      }
      /// <summary>
      /// Returning true swallows the message, while false lets it reach its window. Key messages
      /// mark the queue non-empty but still pass. Mouse messages also mark it, unless ActionDraw is
      /// set and they target WindowHandle with zero wParam (no buttons or modifier keys held).
      /// Timers are swallowed, so they never count.
      /// </summary>
      bool PreFilterMessage_IsMessageQueEmpty(ref Message m)
      {
        if ((int)Messages.WM_KEYFIRST <= m.Msg && m.Msg <= (int)Messages.WM_KEYLAST)
        {
          bPeek = true;
          return false;
        }
        else if ((int)Messages.WM_MOUSEFIRST <= m.Msg && m.Msg <= (int)Messages.WM_MOUSELAST)
        {
          if (brMethod != BreakMessageMethod.ActionDraw || m.HWnd !=this.WindowHandle || m.WParam != IntPtr.Zero) bPeek = true;
          return false;
        }
        else if (m.Msg == (int)Messages.WM_TIMER || m.Msg == (int)Messages.WM_SYSTIMER)
        {
          return true;
        }
        return false;
      }
      /// <summary>
      /// Swallows every message in msgMin..msgMax and all timers; everything else passes on.
      /// </summary>
      bool PreFilterMessage_ClearMessageQue(ref Message m )
      {
        if (m.Msg >= msgMin && m.Msg <= msgMax)
        {
          return true;
        }
        else if (m.Msg == (int)Messages.WM_TIMER || m.Msg == (int)Messages.WM_SYSTIMER)
        {
          return true;
        }
        return false;
      }
    }
    #endregion
  }
}

namespace MiviTro.Advanced.Render
{
  /// <summary>
  /// Base for work over NItems indexed items. Subclasses supply NItems and Evaluate(i), and may
  /// shrink ForSectionSize to get Started/FInshed callbacks around smaller ranges.
  /// </summary>
  public abstract class ObjectForId : IObjectForId
  {
    public abstract int NItems { get; }
    public abstract ObjectForIdResult Evaluate(int i);
    private bool usesparallelfor;
    public bool UsesParallelFor { get { return usesparallelfor; } }

    /// <summary>
    /// Defaults to the whole item count, which makes Evaluate_For run a single section.
    /// </summary>
    public virtual int ForSectionSize { get { return NItems; } }
    public virtual void Started(int fromInclusive, int toExclusive)
    {

    }
    public virtual void FInshed(int fromInclusive, int toExclusive)
    {

    }

    /// <summary>
    /// Runs the items section by section, calling Started, the chosen segment delegate and FInshed
    /// for each, until a section returns Break or all items are done. With NItems 10 and
    /// ForSectionSize 4 the sections are [0,4), [4,8) and [8,10). With NItems 0, one empty section
    /// [0,0) still runs and Successed is returned.
    /// </summary>
    public ObjectForIdResult Evaluate_For(bool tryparallel)
    {
      
      usesparallelfor = false;
      GetSegements_For_Delegate func = Initials.GetSegements_For;
      if (tryparallel)
      {
        func = Initials.GetSegements_For_Func();
        // UsesParallelFor is true only when the reflected delegate was found; otherwise the
        // sequential loop is used and the flag stays false.
        usesparallelfor = func == Initials.LoadedSegements_For_Func;
      }

      ObjectForIdResult b = ObjectForIdResult.Successed;
      int fromInclusive = 0;
      int toExclusive = Math.Min(ForSectionSize, NItems);
      do
      {
        Started(fromInclusive, toExclusive);
        b = func(this, fromInclusive, toExclusive);
        FInshed(fromInclusive, toExclusive);

        fromInclusive = toExclusive;
        toExclusive = Math.Min(toExclusive + ForSectionSize, NItems);
      }
      while (b != ObjectForIdResult.Break && fromInclusive < NItems);

      return b;
    }


  }

  /// <summary>
  /// Holds the segment delegate found by reflection, resolved once per process, plus the sequential
  /// loop used when none is found.
  /// </summary>
  internal static class Initials
  {
    static bool mInit = false;
    internal static GetSegements_For_Delegate LoadedSegements_For_Func;
    static void Init()
    {
      // The flag is set before the lookup, so a failed load is not retried on later calls.
      if (mInit) return;
      else
        mInit = true;

      // Any exception while finding or binding the method is swallowed, which leaves
      // LoadedSegements_For_Func null.
      try
      {
        // Type.GetType with an unqualified name searches only the calling assembly and mscorlib;
        // if that fails, the assembly file is located and loaded.
        Type tt = Type.GetType("MiviTro.Advanced.Delegates");
        if (tt == null)
        {
          Assembly assembly;

          assembly = Assembly.LoadFrom(MiviTro.Serialize.Activator.FindFile("MiviTro.Advanced.dll"));
          if (assembly == null) return;
          Type type = assembly.GetType("MiviTro.Advanced.Delegates");
          if (type == null) return;
          LoadedSegements_For_Func = (GetSegements_For_Delegate)Delegate.CreateDelegate(typeof(GetSegements_For_Delegate), type.GetMethod("GetSegements_For"));
        }
        else
          LoadedSegements_For_Func = (GetSegements_For_Delegate)Delegate.CreateDelegate(typeof(GetSegements_For_Delegate), tt.GetMethod("GetSegements_For"));

      }
      catch
      {

      }

    }
    public static GetSegements_For_Delegate GetSegements_For_Func()
    {
      Init();
      if (LoadedSegements_For_Func != null) return LoadedSegements_For_Func;
      return GetSegements_For;
    }

    /// <summary>
    /// Evaluates fromInclusive..toExclusive-1 in order and stops at the first Break. It returns the
    /// last result, and an empty range returns Successed.
    /// </summary>
    public static ObjectForIdResult GetSegements_For(IObjectForId segment, int fromInclusive, int toExclusive)
    {
      ObjectForIdResult b = ObjectForIdResult.Successed;
      for (int i = fromInclusive; i < toExclusive; i++)
      {
        b = segment.Evaluate(i);
        if (b == ObjectForIdResult.Break) break;
      }
      return b;
    }
  }
}
namespace MiviTro.Professional.Utilities
{
  /// <summary>
  /// Tracks one level of a nested progress meter. Each level maps its own counter onto the share of
  /// the whole job left to it by its owners.
  /// </summary>
  class ProgressMeterProps
  {
    public string mJobDescription = "";
    private long m_MeterLimit;
    public long m_MeterCurrent;
    public long m_MeterOld;
    /// <summary>
    /// Share of the whole job that one unit of this meter is worth.
    /// </summary>
    double per = 1;
    ProgressMeterProps mOwner;
    /// <summary>
    /// Fraction of the whole job the owners had reached when this meter was created; later owner
    /// changes are not picked up.
    /// </summary>
    double mPrecent;

    /// <summary>
    /// per is the owner's per divided by this limit, or 1/limit at the top level. A limit of 0 sets
    /// per to 0, so the meter adds nothing. A root limit of 4 gives 0.25, and a child limit of 10
    /// under it gives 0.025.
    /// </summary>
    public long MeterLimit { get { return m_MeterLimit; } set { m_MeterLimit = value; if (m_MeterLimit == 0) per = 0; else if (mOwner != null) per = mOwner.per / m_MeterLimit; else per = 1.0 / m_MeterLimit; } }

    public ProgressMeterProps(string JobDescription, long meterLimit, ProgressMeterProps owner)
    {
      mJobDescription = JobDescription;
      mOwner = owner;
      MeterLimit = meterLimit;
      ProgressMeterProps progressMeterProps = owner;
      while (progressMeterProps != null)
      {
        // An empty description is taken from the nearest owner that has a non-empty one.
        if (mJobDescription == "") mJobDescription = progressMeterProps.mJobDescription;
        mPrecent += progressMeterProps.per * progressMeterProps.m_MeterCurrent;
        progressMeterProps = progressMeterProps.mOwner;
      }
    }
    /// <summary>
    /// Returns a percentage. With a root of limit 4 at current 1, mPrecent is 0.25; a child of
    /// limit 10 at meter 5 then gives (0.25 + 0.025 * 5) * 100 = 37.5.
    /// </summary>
    internal double GetProgress(long meter)
    {
      return (mPrecent + per * meter) * 100.0;
    }
  }
}
