/*
 * Holds the state for showing thumbnails in one ListView at a time: a P/Invoke import of the Win32
 * GetScrollPos call, the target list, pause, start, stop and cancel flags, and the delegates for
 * photo updates. The flags and the list are plain fields behind properties, with no locking.
 */
using System;
using System.Windows.Forms;
using ImageEdit;
using PriviZo.ndGlobal;
using PriviZo.ndTools;

namespace PriviZo.Functions.Photos
{
/// <summary>
/// 只能同时为一个listview显示缩略图
/// </summary>
public class ASyncUpdateListView : IDisposable
{
    #region
/// <summary>     
/// Windows API,获取滚动条的当前位置  　  　
/// </summary> 　  　
[System.Runtime.InteropServices.DllImport("user32", EntryPoint = "GetScrollPos")] 
public static extern int GetScrollPos(IntPtr hWnd, int nBar);
#endregion   
    
/// <summary>
/// Win32 scroll-bar selector passed as nBar to GetScrollPos: 1 picks the vertical bar and 0 the
/// horizontal one.
/// </summary>
private const int SB_VERT=0x1; 
 public void Dispose() 
    { 
    }

    private const int SB_HORZ = 0;
    private System.ComponentModel.BackgroundWorker _backgroundWorker;
    private ListView _listView;
    private bool _isPause;
    private bool _isStart;
    private bool _isStop;
    private bool _isCancle;
    public bool IsOver;
    /// <summary>
    /// Exposes the vertical selector so callers can pass it to the static GetScrollPos.
    /// </summary>
    public int GetSB_VERT
    {
        get { return SB_VERT; }
    }
    /// <summary>
    /// Public delegate field that outside code assigns directly.
    /// </summary>
    public UpdatePhotoHandle UpdatePhoto;
    private RunNextUpdateHandle _runNextUpdate;

    public ListView ListViewEx
    {
        get
        {
            return _listView;
        }
        set
        {
            _listView = value;
        }
    }

    public bool IsPause
    {
        get
        {
            return _isPause;
        }
        set
        {
            _isPause = value;
        }
    }

    /// <summary>
    /// Has only a getter, so outside code can read the start flag but not set it.
    /// </summary>
    public bool IsStart
    {
        get
        {
            return _isStart;
        }
    }

    public bool IsStop
    {
        get
        {
            return _isStop;
        }
        set
        {
            _isStop = value;
        }
    }

    public bool IsCancle
    {
        get
        {
            return _isCancle;
        }
        set
        {
            _isCancle = value;
        }
    }
    private String _localAlbumPath;
    public AllPhotosUpdateHandle _allPhotosUpdateHandle;
    
    }
}
