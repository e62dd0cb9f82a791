/*
 * Uploads local save data to a support server in chunked HTTP requests, or downloads a save by an
 * inquiry code and writes it back into the record store or scratch pads, while showing a menu and
 * progress. Init builds commands_, a list of string arrays that Update and Draw_ read. When the
 * user confirms an entry, Update fixes send_, sets the state and starts a JThread whose Run does
 * all network work. Run consumes the task_ queue, sets succeed_, errorCode_ and errorText_, and
 * clears th_ last. Update polls th_ for null and then shows the result or offers a retry. The
 * static Show replaces every form with this one and drives the form manager loop until no forms
 * remain.
 */
using System;
using apdat = main.AppData;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.io;
using kairo.unity.util;
using kairo.unity.net;
using java.io;
using java.lang;
using java.util;
using system;
using system.panel;

namespace form
{
    /// <summary>サポート</summary>
    public class SpForm : MyFormBase, JRunnable
    {
        /// <summary>
        /// State codes. They index softLabels_ and select the branch in Update, Draw_ and Run. SEND
        /// and RECV both mean a worker thread is running or has just finished.
        /// </summary>
        private static int STATE_MAIN = 0;
        private static int STATE_SEND = 1;
        private static int STATE_RECV = 2;
        /// <summary>
        /// Gives each state a pair of indices into apdat.softLabels_. Only the main row has nonzero
        /// entries; the send and receive rows are zero-filled, so those states use label index 0 on
        /// both sides.
        /// </summary>
        private static int[][] softLabels_ = { new int[]{ 0, 3 }, new int[2], new int[2] };

        /// <summary>
        /// Counts frames for the animated dots in Draw_; Update wraps it before it can overflow.
        /// </summary>
        private int      frame_;

        /// <summary>
        /// page_ is not read anywhere in this form. text_ holds the exception description built by
        /// the second constructor; while it is null, Init leaves out the "show error" command.
        /// </summary>
        private int      page_;
        private String   text_;

        /// <summary>
        /// Timestamp from Init in the form yyyy.MM.dd_HH.mm.ss. Run adds it to every upload URL, so
        /// all chunks of one send carry the same date.
        /// </summary>
        private String   date_;
        /// <summary>
        /// Run writes succeed_, errorCode_ and errorText_ on the worker thread. Update reads them
        /// only after th_ has become null.
        /// </summary>
        private bool     succeed_;
        private int      errorCode_;
        private String   errorText_;
        private int      state_;
        /// <summary>
        /// Each element is a string array: [id, label, size in bytes or -1] for fixed commands, and
        /// [id, label, size, name, date, debug] for used save slots. A length-2 array marks an
        /// empty slot, and Update and Draw_ treat it as not selectable.
        /// </summary>
        private Vector   commands_;
        /// <summary>
        /// select_ is the highlighted row, changed by keys or touch. send_ stores that row when a
        /// transfer starts, so MakeSendDataTask builds its data for the row that was confirmed.
        /// </summary>
        private int      select_;
        private int      send_;
        /// <summary>
        /// Not null while Run is working. Run sets it to null as its last step, and Update uses
        /// that as the completion signal.
        /// </summary>
        private JThread  th_;
        /// <summary>
        /// Queue of pending chunks: object arrays {bytes, file, index} for sending, int arrays
        /// {offset, length} for receiving. Run removes an item only after its request succeeds, so
        /// a retry resumes at the first chunk that did not finish.
        /// </summary>
        private Vector   task_;
        /// <summary>
        /// Receive buffer, sized from the length the server reports. taskMax_ is the original queue
        /// size, used for the progress percentage.
        /// </summary>
        private byte[]   recv_;
        private int      taskMax_;

        /// <summary>
        /// The last inquiry code entered, used to prefill the input panel. While empty, Run
        /// requests the fixed file "save.bin" and skips the delete request.
        /// </summary>
        private String recvDataId_ = string.Empty;

        public SpForm() : base(3)
        {
        }

        /// <summary>
        /// Builds text_ from the exception for the "show error" command. If Http has an error URL,
        /// its file stem and the error code come first; for example "a/b/sp.cgi" with code 404
        /// gives "sp,404" followed by a newline.
        /// </summary>
        public SpForm(System.Exception th) : base(3)
        {
            text_ = null;
            if (th != null)
            {
                // Outside PTW, text_ stays null here. The later += still works because C#
                // concatenation treats null as an empty string.
                if (Config.PTW)
                {
                    text_ = string.Empty;
                }
                if (Http.GetErrorUrl() != null)
                {
                    string url = Http.GetErrorUrl();
                    int p = url.LastIndexOf('/');
                    if (p != -1)
                    {
                        url = StringEx.SubstringJ(url, p + 1);
                    }
                    p = url.LastIndexOf('.');
                    if (p != -1)
                    {
                        url = StringEx.SubstringJ(url, 0, p);
                    }
                    this.text_ += url + "," + Http.GetErrorCode() + "\n";
                }
                // Cuts the exception text so it starts at the type name. For example,
                // "System.IO.IOException: x" with Name "IOException" becomes "IOException: x".
                String thstr = (string.Empty + th);
                String thname = th.GetType().Name;
                int p2 = thname.LastIndexOf('.');
                if (p2 != -1)
                {
                    thname = StringEx.SubstringJ(thname, p2 + 1);
                }
                p2 = thstr.IndexOf(thname);
                if (p2 != -1)
                {
                    thstr = StringEx.SubstringJ(thstr, p2);
                }
                // For these exception types, the status value is added after a comma to give more
                // detail.
                if (th is ConnectionException)
                {
                    thstr += ("," + ((ConnectionException)th).GetStatus());
                }
                if (th is UIException)
                {
                    thstr += ("," + ((UIException)th).GetStatus());
                }
                this.text_ += thstr;
            }
        }

        public override String ToString()
        {
            return "SpForm:" + state_;
        }

        /// <summary>
        /// Resets to the main state, rebuilds commands_ and captures date_. Id -1 (send all) and id
        /// -4 (enter inquiry code) are always added. Id -2 (whole send) is added only for
        /// APPLI_TYPE 0, and id -3 (show error) only when text_ is set.
        /// </summary>
        public override Boolean Init()
        {
            base.Init();

            ChangeState(STATE_MAIN);

            bool isDebug = (Config.APPLI_TYPE == 0 || Config.APPLI_TYPE == 1);

            commands_ = new Vector();

            // Init always adds at least two commands, so the modulo arithmetic on the list size in
            // Update never divides by zero.
            AddCommand(-1, "全てのﾃﾞｰﾀを送信");
            if (Config.APPLI_TYPE == 0)
            {
                AddCommand(-2, "まるごと送信");
            }
            if (this.text_ != null)
            {
                AddCommand(-3, "エラー内容を表示する");
            }
            AddCommand(-4, BririlinText.LT("お問合せコードを入力"));

            // Reads the current local time, one calendar field at a time, to build date_.
            JCalendar calen = JCalendar.GetInstance();
            JDate now = new JDate(JSystem.CurrentTimeMillis());
            calen.SetTime(now);

            String year = string.Empty + (calen.Get(JCalendar.YEAR));
            // Adding 1 turns the zero-based calendar month into 1 to 12. Each field of length 1 is
            // zero-padded to two digits, so month 3 becomes "03".
            String month = string.Empty + (calen.Get(JCalendar.MONTH) + 1);
            if (StringEx.Length(month) == 1)
            {
                month = "0" + month;
            }
            String day = string.Empty + (calen.Get(JCalendar.DATE));
            if (StringEx.Length(day) == 1)
            {
                day = "0" + day;
            }
            String hour = string.Empty + (calen.Get(JCalendar.HOUR_OF_DAY));
            if (StringEx.Length(hour) == 1)
            {
                hour = "0" + hour;
            }
            String minute = string.Empty + (calen.Get(JCalendar.MINUTE));
            if (StringEx.Length(minute) == 1)
            {
                minute = "0" + minute;
            }
            String second = string.Empty + (calen.Get(JCalendar.SECOND));
            if (StringEx.Length(second) == 1)
            {
                second = "0" + second;
            }

            date_ = string.Empty + year + "." + month + "." + day + "_" + hour + "." + minute + "." + second + string.Empty;

            return true;
        }

        /// <summary>
        /// Adds one command row and computes the size that Draw_ shows. For id -1 the size is one
        /// of two totals; for -2 it is both scratch pads; for nonnegative ids it is one slot
        /// record. Other ids store -1, which hides the size.
        /// </summary>
        internal void AddCommand(int id, String str)
        {
            // For a slot id, a tens digit of 1 marks an auto slot and the units digit is the slot
            // index. For example, id 12 is auto, index 2, sysSave_.pros[2] and record 3.
            if (id >= 0)
            {
                bool isAuto = ((id / 10) == 1);
                int index = id % 10;

                Property sysp = apdat_.sysSave_.pros[index];
                int date = sysp.ints[apdat.SAVESLOTI_DATE];
                String name = sysp.strs[0];
                String debug = sysp.strs[1];

                // A date of -1 marks an unused slot. Only id and label are stored, so the row is
                // drawn grey and cannot be selected.
                if (date == -1)
                {
                    ((Vector<object>)commands_).AddElement(new String[] { JString.ValueOf(id), str });
                }
                else
                {
                    int size = 0;
                    RecordStore rs = null;
                    try
                    {
                        // If the record cannot be opened or sized, size stays 0 with no error
                        // shown. The store is closed in finally whether or not reading succeeded.
                        rs = RecordStore.OpenRecordStore(0);
                        size = rs.GetRecordSize(1 + index);
                    }
                    catch (System.Exception)
                    {
                    }
                    finally
                    {
                        if (rs != null)
                        {
                            try
                            {
                                rs.CloseRecordStore();
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }

                    ((Vector<object>)commands_).AddElement(new String[] { JString.ValueOf(id), str, JString.ValueOf(size), name, JString.ValueOf(date), debug });
                }
            }
            else if (id == -1)
            {
                int size = 0;
                RecordStore rs = null;
                try
                {
                    // APPLI_TYPE 0 reports the size of scratch pad 0. Other types sum the sizes of
                    // every record in store 0; an exception keeps whatever sum was reached so far.
                    if (Config.APPLI_TYPE == 0)
                    {
                        size = ScratchPad.GetSPSize(0);
                    }
                    else
                    {
                        rs = RecordStore.OpenRecordStore(0);
                        int num = rs.GetNumRecords();
                        for (int i = 0; i < num; i++)
                        {
                            size += rs.GetRecordSize(i);
                        }
                    }
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    if (rs != null)
                    {
                        try
                        {
                            rs.CloseRecordStore();
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }


                ((Vector<object>)commands_).AddElement(new String[] { JString.ValueOf(id), str, JString.ValueOf(size) });
            }
            else if (id == -2)
            {
                int size = 0;
                try
                {
                    // The whole-send size is scratch pads 0 and 1 together. A failure leaves it at
                    // 0.
                    size = ScratchPad.GetSPSize(0) + ScratchPad.GetSPSize(1);
                }
                catch (System.Exception)
                {
                }

                ((Vector<object>)commands_).AddElement(new String[] { JString.ValueOf(id), str, JString.ValueOf(size) });
            }
            else
            {
                ((Vector<object>)commands_).AddElement(new String[] { JString.ValueOf(id), str, JString.ValueOf(-1) });
            }
        }

        /// <summary>
        /// Runs once per frame. It first handles any pending dialog_ answer, then handles input or
        /// polls the worker, depending on state_. Returning true keeps the form; a branch may
        /// instead return the result of Pop or RemoveAllForms.
        /// </summary>
        public override bool Update()
        {
            base.Update();

            if (dialog_ != null)
            {
                // A "yes" (result_ 0) in the main state starts a transfer. Clearing task_ and
                // taskMax_ makes Run build a new queue instead of reusing an old one.
                if (state_ == STATE_MAIN && dialog_.result_ == 0)
                {
                    String[] commands = (String[])((Vector<object>)commands_).ElementAt(select_);
                    int index = JInteger.ParseInt(commands[0]);
                    send_ = select_;
                    task_ = null;
                    taskMax_ = 0;
                    if (index == -4)
                    {
                        ChangeState(STATE_RECV);
                    }
                    else
                    {
                        ChangeState(STATE_SEND);
                    }
                    th_ = new JThread(this);
                    th_.Start();
                }
                else if (state_ == STATE_SEND || state_ == STATE_RECV)
                {
                    // In the send and receive states, a dialog comes only from the retry prompt.
                    // "Yes" restarts Run with the existing task_, so finished chunks are not
                    // requested again. "No" drops the queue and returns to the menu.
                    if (dialog_.result_ == 0)
                    {
                        th_ = new JThread(this);
                        th_.Start();
                    }
                    else
                    {
                        if (task_ != null)
                        {
                            ((Vector<object>)task_).RemoveAllElements();
                        }
                        task_ = null;
                        ChangeState(STATE_MAIN);
                    }
                }
                // Cleared so each answer is handled once.
                dialog_ = null;
            }

            // The modulo wraps the counter to 0 when it reaches int.MaxValue, so it never
            // overflows.
            frame_ = (frame_ + 1) % int.MaxValue;
            if (state_ == STATE_MAIN)
            {
                if (canvas_.CheckKeyRepeat(131072))
                {
                    // Adds Size-1 instead of subtracting 1 so the result stays nonnegative. With 4
                    // commands and select_ 0, (0+3)%4 gives 3, the last row.
                    select_ = (select_ + ((Vector<object>)commands_).Size() - 1) % ((Vector<object>)commands_).Size();
                }
                else if (canvas_.CheckKeyRepeat(524288))
                {
                    select_ = (select_ + 1) % ((Vector<object>)commands_).Size();
                }
                else if (canvas_.CheckKeyPulse(1048576))
                {
                    String[] commands = (String[])((Vector<object>)commands_).ElementAt(select_);
                    // Rows with only two entries are empty slots, and confirming them does
                    // nothing.
                    if (commands.Length > 2)
                    {
                        int index = JInteger.ParseInt(commands[0]);
                        if (index == -3)
                        {
                            // The error text gathered by the constructor is handed to the canvas
                            // input block for display.
                            canvas_.ImeOnBlock(text_, 0, 1);
                        }
                        else if (index == -4)
                        {
                            // The soft labels are blanked while modal prompts are open, and the
                            // finally block restores them for the current state. In DEBUG builds,
                            // a dialog result of 4 leaves dataId empty, which makes Run download
                            // "save.bin".
                            String dataId = null;

                            SetSoftLabel(string.Empty, string.Empty);
                            canvas_.UpdateSoftLabel();

                            try
                            {
                                if (Config.DEBUG)
                                {
                                    Dialog dialog = new Dialog(3, "※デバッグ※");
                                    dialog.SetText("'save.bin'をダウンロードしますか？");
                                    int ret = dialog.Show();
                                    if (ret == 4)
                                    {
                                        dataId = string.Empty;
                                    }
                                }
                                if (dataId == null)
                                {
                                    // The panel returns at once and calls back later with the
                                    // entered code. A non-null code repeats the same start-up
                                    // steps as below; a null result leaves the menu as it is.
                                    InputPanel ipanel = new InputPanel(BririlinText.LT("サポート専用\nお問合せｺｰﾄﾞを入力して下さい"), recvDataId_, 12, 0, BririlinText.LT("お問合せｺｰﾄﾞ"));
                                    ipanel.Show(canvas_, (_dataId) =>
                                    {
                                        dataId = _dataId;
                                        if (dataId != null)
                                        {
                                            this.send_ = this.select_;
                                            this.task_ = null;
                                            this.taskMax_ = 0;
                                            this.recvDataId_ = dataId;
                                            this.ChangeState(STATE_RECV);
                                            this.th_ = new JThread(this);
                                            this.th_.Start();
                                        }
                                    });
                                    // Returning here still runs the finally block, so the soft
                                    // labels are restored before the callback fires.
                                    return true;
                                }
                            }
                            finally
                            {
                                SetSoftLabel(apdat.softLabels_[softLabels_[state_][0]], apdat.softLabels_[softLabels_[state_][1]]);
                            }
                            
                            // Reached only through the DEBUG path that set dataId to an empty
                            // string.
                            if (dataId != null)
                            {
                                send_ = select_;
                                task_ = null;
                                taskMax_ = 0;
                                recvDataId_ = dataId;
                                ChangeState(STATE_RECV);
                                th_ = new JThread(this);
                                th_.Start();
                            }
                        }
                        else
                        {
                            // Every other selectable id asks yes or no. ShowDialog stores the
                            // answer in dialog_, and the next Update call acts on it.
                            if (index == -1)
                            {
                                ShowDialog("全てのデータを送信します", "はい" + '\t' + "いいえ");
                            }
                            else if (index == -2)
                            {
                                ShowDialog("まるごと送信します", "はい" + '\t' + "いいえ");
                            }
                            else
                            {
                                // Shows the slot number counted from 1, e.g. id 12 gives 3, passed
                                // as the argument for the localized message.
                                int nameIndex = index % 10 + 1;
                                ShowDialog(BririlinText.LT("お問合せデータを送信します\n個人情報は送信されません", "" + nameIndex), "はい" + '\t' + "いいえ");
                            }
                        }
                    }
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            }
            else if (state_ == STATE_SEND)
            {
                // While the worker is still running, nothing happens here; Draw_ shows progress.
                if (th_ != null)
                {
                }
                else if (succeed_)
                {
                    // Clears sysSave_.strs[2] and the save-error string, the same fields
                    // MakeSendDataTask reports as err= and saveErr=, so a later report starts with
                    // them empty. A failure to save these changes is ignored.
                    apdat_.sysSave_.strs[2] = string.Empty;
                    apdat_.sysSave_.strs[apdat.SYSSAVES_ERROR] = string.Empty;
                    try
                    {
                        apdat_.SaveSystem();
                    }
                    catch (System.Exception)
                    {
                    }
                    Dialog dialog = new Dialog(0, "完了");
                    dialog.SetText("送信を完了しました。\n" +
                                    "ご協力ありがとうございます。\n" +
                                    "サポートへのご連絡も\n" +
                                    "お願い致します。");
                    dialog.Show();
                    return Pop();
                }
                else
                {
                    // The answer comes back through the dialog_ branch at the top, which either
                    // restarts Run or returns to the menu.
                    ShowDialog("エラーが発生しました\n" + "リトライしますか？", "はい" + '\t' + "いいえ");
                }
            }
            else if (state_ == STATE_RECV)
            {
                if (th_ != null)
                {
                }
                else if (succeed_)
                {
                    // finish becomes true only when data beyond a single slot was replaced. The
                    // app then tells the user it will close, and every form is removed.
                    bool finish = false;
                    try
                    {
                        // A buffer starting with "save" is the container written by
                        // MakeSendDataTask: 4 magic bytes, a version byte, a platform byte, an
                        // index byte, then length-prefixed blocks. Version and platform are read
                        // only to move past them. Any other buffer is treated as one raw save
                        // record.
                        if (recv_.Length >= 7 &&
                            recv_[0] == 's' && recv_[1] == 'a' && recv_[2] == 'v' && recv_[3] == 'e')
                        {
                            ByteArrayInputStream istr = new ByteArrayInputStream(recv_);
                            istr.Skip(4);
                            int ver = StreamUtil.ReadByte(istr);
                            int platform = StreamUtil.ReadByte(istr);
                            int index = StreamUtil.ReadByte(istr);
                            // The index byte is the one MakeSendDataTask wrote: a slot id, -1 or
                            // -2. A slot save is always written to record 1, the first slot,
                            // whatever slot it came from.
                            if (index >= 0)
                            {
                                byte[] w = StreamUtil.Read(istr, true);
                                RecordStore.WriteRecord(0, 1, w);
                                try
                                {
                                    // The date of slot 0 is raised to at least 1, so AddCommand
                                    // lists the slot as used. This is reached only when Load
                                    // parses the data; if parsing fails, the record stays written
                                    // but the date is left as it was.
                                    Property sys = new Property(apdat.defSaveP_, apdat.defSaveI_, apdat.defSaveL_, apdat.defSaveS_, apdat.defSaveB_);
                                    sys.Load(w);
                                    Property pros = apdat_.sysSave_.pros[0];
                                    if (pros.ints[apdat.SAVESLOTI_DATE] < 1)
                                    {
                                        pros.ints[apdat.SAVESLOTI_DATE] = 1;
                                    }
                                    apdat_.SaveSystem();
                                }
                                catch (System.Exception)
                                {
                                }
                            }
                            else if (index == -1)
                            {
                                // For APPLI_TYPE 0, a full backup is a single scratch pad 0 image.
                                if (Config.APPLI_TYPE == 0)
                                {
                                    byte[] w = StreamUtil.Read(istr, true);
                                    ScratchPad.WriteByteArray(0, 0, w);
                                }
                                else
                                {
                                    // A dialog result of 2 cancels before anything is written. A
                                    // result of 4 also overwrites record 0, the system record; any
                                    // other result skips it.
                                    Dialog dialog = new Dialog(4, "ﾒｯｾｰｼﾞ");
                                    dialog.SetText("システムデータも上書きしますか？");
                                    int ret = dialog.Show();
                                    if (ret == 2)
                                    {
                                        ChangeState(STATE_MAIN);
                                        return true;
                                    }
                                    bool sysWrite = (ret == 4);

                                    RecordStore rs = null;
                                    try
                                    {
                                        rs = RecordStore.OpenRecordStore(0);
                                        int num = rs.GetNumRecords();
                                        byte[] sys_w = null;
                                        // Block i goes to record i, and the loop follows the
                                        // record count of this device's store. Record 0 is kept in
                                        // sys_w and written only at the end, and only when the
                                        // user agreed.
                                        for (int i = 0; i < num; i++)
                                        {
                                            if (i == 0)
                                            {
                                                sys_w = StreamUtil.Read(istr, true);
                                            }
                                            else
                                            {
                                                byte[] w = StreamUtil.Read(istr, true);
                                                rs.WriteRecord(i, w);
                                                try
                                                {
                                                    Property pro = new Property(apdat.defSaveP_, apdat.defSaveI_, apdat.defSaveL_, apdat.defSaveS_, apdat.defSaveB_);
                                                    pro.Load(w);
                                                    // Record i holds slot i-1, whose date is raised to
                                                    // at least 1 so the slot shows as used.
                                                    int slotIndex = i - 1;
                                                    Property pros = apdat_.sysSave_.pros[slotIndex];
                                                    if (pros.ints[apdat.SAVESLOTI_DATE] < 1)
                                                    {
                                                        pros.ints[apdat.SAVESLOTI_DATE] = 1;
                                                    }
                                                }
                                                catch (System.Exception)
                                                {
                                                }
                                            }
                                        }
                                        // The in-memory system save is stored before record 0 is
                                        // overwritten, so the received system record is written
                                        // last.
                                        try
                                        {
                                            apdat_.SaveSystem();
                                        }
                                        catch (System.Exception th2)
                                        {
                                            Log.Println(th2.Message);
                                        }
                                        if (sysWrite)
                                        {
                                            rs.WriteRecord(0, sys_w);
                                            finish = true;
                                        }
                                    }
                                    catch (System.Exception th)
                                    {
                                        Log.Println(th.Message);
                                        throw;
                                    }
                                    finally
                                    {
                                        if (rs != null)
                                        {
                                            rs.CloseRecordStore();
                                            rs = null;
                                        }
                                    }
                                }
                            }
                            // A whole backup holds two blocks, one for each scratch pad. It always
                            // ends the app afterwards.
                            if (index == -2)
                            {
                                byte[] w = StreamUtil.Read(istr, true);
                                ScratchPad.WriteByteArray(0, 0, w);
                                w = StreamUtil.Read(istr, true);
                                ScratchPad.WriteByteArray(1, 0, w);
                                finish = true;
                            }
                            istr.Close();
                        }
                        else
                        {
                            // A raw download of length 0 means the server reported size 0, which
                            // is shown as file not found.
                            if (recv_.Length == 0)
                            {
                                Dialog dialog = new Dialog(0, "失敗");
                                dialog.SetText("ファイルが見つかりません。");
                                dialog.Show();
                                ChangeState(STATE_MAIN);
                                return true;
                            }

                            // The raw bytes become record 1. The save's name is copied into slot
                            // 0's entry, so the menu shows it.
                            RecordStore.WriteRecord(0, 1, recv_);
                            try
                            {
                                Property pro = new Property(apdat.defSaveP_, apdat.defSaveI_, apdat.defSaveL_, apdat.defSaveS_, apdat.defSaveB_);
                                pro.Load(recv_);
                                Property pros = apdat_.sysSave_.pros[0];
                                if (pros.ints[apdat.SAVESLOTI_DATE] < 1)
                                {
                                    pros.ints[apdat.SAVESLOTI_DATE] = 1;
                                }
                                pros.strs[0] = pro.strs[apdat.SAVES_NAME];
                                apdat_.SaveSystem();
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                    catch (System.Exception th)
                    {
                        Log.Println(th.Message);
                        Dialog diaE = new Dialog(0, "失敗");
                        diaE.SetText("受信に失敗しました。");
                        diaE.Show();
                        ChangeState(STATE_MAIN);
                        return true;
                    }
                    Dialog diaF = new Dialog(0, "完了");
                    // RemoveAllForms empties the manager, which also ends the loop in Show.
                    diaF.SetText("受信完了しました。" + (finish ? "\nｱﾌﾟﾘを終了します" : string.Empty));
                    diaF.Show();
                    if (finish)
                    {
                        return formMan_.RemoveAllForms();
                    }
                    else
                    {
                        return Pop();
                    }
                }
                else
                {
                    // Error code -200 comes from the server's "NG" reply, read in Run. It is
                    // reported as no matching data, with no retry.
                    if (errorCode_ == -200)
                    {
                        Dialog dialog = new Dialog(0, "失敗");
                        dialog.SetText("該当するデータが存在しません。");
                        dialog.Show();
                        ChangeState(STATE_MAIN);
                        return true;
                    }
                    ShowDialog("エラーが発生しました\n" + "リトライしますか？", "はい" + '\t' + "いいえ");
                }
            }

            return true;
        }

        /// <summary>
        /// Centers a 240 by 240 drawing area in the game view. The origin is reset in finally even
        /// if Draw_ throws.
        /// </summary>
        public override void Draw(Graphics g)
        {
            base.Draw(g);

            int originX = 0;
            int originY = 0;
            originX += (view_.GetGameWidth() - 240) / 2;
            originY += (view_.GetGameHeight() - 240) / 2;
            g.SetOrigin(originX, originY);
            try
            {
                Draw_(g);
            }
            finally
            {
                g.SetOrigin(0, 0);
            }
        }

        /// <summary>
        /// Draws only while this form is on top. The window height is 48 plus 35 for each slot row
        /// and 19 for each other row; four non-slot commands give 48+76=124.
        /// </summary>
        internal void Draw_(Graphics g)
        {
            if (!apdat_.IsTopForm(this))
            {
                return;
            }

            int height = 48;
            for (int i = 0; i < ((Vector<object>)commands_).Size(); i++)
            {
                String[] commands = (String[])((Vector<object>)commands_).ElementAt(i);
                int index = JInteger.ParseInt(commands[0]);
                if (index >= 0)
                {
                    height += 35;
                }
                else
                {
                    height += 19;
                }
            }

            // If DrawWindow throws, bounds are built by hand with the same margins (6, 6, 21),
            // centered around y 120.
            int[] bounds = null;
            try
            {
                bounds = DrawWindow(g, 220, height, "お問合せﾃﾞｰﾀの送信", 6, 6, 21, 80, WNDFLAG_BOX);
            }
            catch (System.Exception)
            {
                bounds = new int[WNDRET_BOX_END];
                bounds[WNDRET_TOP] = 120 - height / 2 + 15;
                bounds[WNDRET_LEFT] = 10;
                bounds[WNDRET_RIGHT] = bounds[WNDRET_LEFT] + 220;
                bounds[WNDRET_BOTTOM] = bounds[WNDRET_TOP] + height - 15;

                bounds[WNDRET_BOX_LEFT] = bounds[WNDRET_LEFT] + 6;
                bounds[WNDRET_BOX_RIGHT] = bounds[WNDRET_RIGHT] - 6;
                bounds[WNDRET_BOX_TOP] = bounds[WNDRET_TOP] + 6;
                bounds[WNDRET_BOX_BOTTOM] = bounds[WNDRET_BOTTOM] - 21;
            }

            int x = bounds[WNDRET_BOX_LEFT] + 10;
            int y = 0;
            y = bounds[WNDRET_BOX_TOP] + 6;

            if (state_ == STATE_MAIN)
            {
                for (int i = 0; i < ((Vector<object>)commands_).Size(); i++)
                {
                    String[] commands = (String[])((Vector<object>)commands_).ElementAt(i);

                    // Slot rows are 16 pixels taller, for the name line. Each row's touch area is
                    // tagged 131072|i, so a tap reaches SetTouchValue with the row index.
                    bool exist = commands.Length > 2;
                    int index = JInteger.ParseInt(commands[0]);
                    String str = commands[1];

                    int touchX = bounds[WNDRET_BOX_LEFT] + 10;
                    int touchWidth = (bounds[WNDRET_BOX_RIGHT]) - (bounds[WNDRET_BOX_LEFT]) - 20;
                    int touchDownY = 0;
                    if (index >= 0)
                    {
                        touchDownY += 16;
                    }

                    if (select_ == i)
                    {
                        g.SetColor(200, 200, 255);
                        g.FillRect(touchX - 6, y - 2, touchWidth + 12, touchDownY + 16);
                    }
                    surface.GameView.AddTouch(g, 3, touchX - 6, y - 2, touchWidth + 12, 16, 131072 | i, TouchOption.Create().Margin(0, 0, 10, touchDownY + 10));

                    if (exist)
                    {
                        g.SetColor(30, 30, 30);
                    }
                    else
                    {
                        g.SetColor(128, 128, 128);
                    }
                    if (index >= 0)
                    {
                        g.DrawString(str, x + 20, y + (exist ? 0 : 10));
                    }
                    else
                    {
                        g.DrawString(str, x, y);
                    }

                    if (exist)
                    {
                        if (JInteger.ParseInt(commands[2]) != -1)
                        {
                            // Size is shown in kilobytes, rounded up: 1 byte and 1024 bytes both
                            // show "1k", and 1025 bytes shows "2k". A stored -1 shows nothing.
                            g.DrawString((JInteger.ParseInt(commands[2]) + 1023) / 1024 + "k", (bounds[WNDRET_BOX_RIGHT]) - 10, y, 4);
                        }
                    }

                    if (index >= 0)
                    {
                        // The slot name is centered between x+80 and 34 pixels inside the right
                        // edge.
                        int n1x = x + 20 + 60;
                        int n1w = (bounds[WNDRET_BOX_RIGHT]) - 10 - 24;
                        g.DrawString(exist ? commands[3] : string.Empty, n1x + (n1w - n1x) / 2, y, 2);
                    }

                    int linY = y - 2;
                    if (index >= 0)
                    {
                        linY += 8;
                    }

                    if (index >= 0)
                    {
                        y += 16;
                    }
                    // A separator line is drawn between rows but not after the last one.
                    if (i < ((Vector<object>)commands_).Size() - 1)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(206, 187, 153));
                        g.DrawLine(bounds[WNDRET_BOX_LEFT] + 2, y + 15, (bounds[WNDRET_BOX_RIGHT]) - 3, y + 15, 1.0f);
                        y += 3;
                    }

                    y += 16;
                }

                y = GetBoxFooterY(bounds[WNDRET_BOX_BOTTOM]);
                g.SetColor(60, 100, 200);
                g.DrawString("送る内容を選んでください", 120, y, 2);
            }
            else if (state_ == STATE_SEND)
            {
                // Vertically centers the two 14-pixel text lines, 28 pixels in all, inside the
                // box.
                y = bounds[WNDRET_BOX_TOP] + ((bounds[WNDRET_BOX_BOTTOM]) - (bounds[WNDRET_BOX_TOP]) - 28) / 2;

                Font font = g.GetFont(null);

                g.SetColor(30, 30, 30);
                String str = BririlinText.LT("データの送信中");
                String d = string.Empty;
                // The dots cycle with frame_%16: 0 to 4 show none, 5 to 8 one, 9 to 12 two, 13 to
                // 15 three.
                for (int i = 4; i < frame_ % 16; i += 4)
                {
                    d += ".";
                }
                int b = 0;
                // Percent done. With taskMax_ 5 and 2 chunks left, (3*100)/5 gives 60. A null
                // task_ counts as all done, and a taskMax_ of 0 shows 0.
                if (taskMax_ != 0)
                {
                    b = ((taskMax_ - ((task_ == null) ? 0 : ((Vector<object>)task_).Size())) * 100) / taskMax_;
                }
                g.DrawString(str + d, 105 - font.StringWidthF(str) / 2, y);
                g.DrawString(b + "%", 105 + font.StringWidthF(str) / 2 + 19, y);
                str = "電源キーを押さないでください。";
                g.DrawString(str, 120, y + 16, 2);
            }
            else if (state_ == STATE_RECV)
            {
                // Same layout as the send progress, with the receive label.
                y = bounds[WNDRET_BOX_TOP] + ((bounds[WNDRET_BOX_BOTTOM]) - (bounds[WNDRET_BOX_TOP]) - 28) / 2;

                Font font = g.GetFont(null);

                g.SetColor(30, 30, 30);
                String str = "データの受信中";
                String d = string.Empty;
                for (int i = 4; i < frame_ % 16; i += 4)
                {
                    d += ".";
                }
                int b = 0;
                if (taskMax_ != 0)
                {
                    b = ((taskMax_ - ((task_ == null) ? 0 : ((Vector<object>)task_).Size())) * 100) / taskMax_;
                }
                g.DrawString(str + d, 105 - font.StringWidthF(str) / 2, y);
                g.DrawString(b + "%", 105 + font.StringWidthF(str) / 2 + 19, y);
                str = "電源キーを押さないでください。";
                g.DrawString(str, 120, y + 16, 2);
            }
        }

        public override Boolean Resume()
        {
            base.Resume();
            return true;
        }

        public override Boolean Finish()
        {
            base.Finish();
            return true;
        }

        /// <summary>
        /// Every state change goes through here, so the soft labels always match state_.
        /// </summary>
        internal void ChangeState(int state)
        {
            state_ = state;
            SetSoftLabel();
        }

        private void SetSoftLabel()
        {
            int[] labels = softLabels_[state_];
            if (labels == null)
            {
                return;
            }
            base.SetSoftLabel(apdat.softLabels_[labels[0]], apdat.softLabels_[labels[1]], null, null);
        }

        /// <summary>
        /// When apdat_.resCom_ is set, the prompt goes to Push. Otherwise a modal Dialog is shown,
        /// type 3 when the button string holds a tab. For two-button dialogs, a result of 4 becomes
        /// result_ 0, which Update treats as yes; anything else becomes 1. A one-button dialog
        /// never sets dialog_.
        /// </summary>
        internal void ShowDialog(String text, String buttons)
        {
            if (apdat_.resCom_ != null)
            {
                Push(text, buttons);
            }
            else
            {
                int button = 0;
                if (buttons.IndexOf('\t') != -1)
                {
                    button = 3;
                }
                Dialog dialog = new Dialog(button, "メッセージ");
                dialog.SetText(text);
                int result = dialog.Show();
                if (button == 3)
                {
                    dialog_ = new SubForm(1);
                    if (result == 4)
                    {
                        dialog_.result_ = 0;
                    }
                    else
                    {
                        dialog_.result_ = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Worker body, started by Update. Send builds the queue if needed and posts each chunk.
        /// Receive asks for the length, splits it into chunks, fetches each into recv_, and deletes
        /// the named file on the server. Error code -2 is the default until the server or Http
        /// gives a real one.
        /// </summary>
        public void Run()
        {
            try
            {
                JThread.Sleep(100);
            }
            catch (System.Threading.ThreadAbortException)
            {
            }

            bool throwErrorText = false;
            errorCode_ = -2;
            errorText_ = null;
            try
            {
                if (state_ == STATE_SEND)
                {
                    String url = Config.URL_SP + "&ver=" + 122;
                    // task_ is still set when retrying, so only the chunks left in the queue are
                    // sent again.
                    if (task_ == null)
                    {
                        MakeSendDataTask();
                    }
                    while (((Vector<object>)task_).Size() > 0)
                    {
                        object[] item = (object[])((Vector<object>)task_).ElementAt(0);
                        Http.Connect(url + "&file=" + item[1] + "&index=" + item[2] + "&date=(" + date_ + ")", (byte[])item[0], true);
                        // The chunk bytes are released before the item leaves the queue, so memory
                        // drops as sending goes on.
                        item[0] = null;
                        ((Vector<object>)task_).RemoveElementAt(0);
                    }
                }
                else if (state_ == STATE_RECV)
                {
                    String url = Config.URL_SP + "&ver=" + 122;
                    if (StringEx.Length(recvDataId_) == 0)
                    {
                        url += "&load=save.bin";
                    }
                    else
                    {
                        url += ("&load=" + recvDataId_ + ".bin");
                    }
                    int maxSize = 51200;
                    if (task_ == null)
                    {
                        // "&size=1" asks for the total length. An error reply has the form "NG",
                        // newline, code, newline, text; its code and text are kept, and
                        // throwErrorText stops the catch from overwriting them.
                        byte[] result = Http.Connect(url + "&size=1", null, false);
                        if (1 < result.Length)
                        {
                            if (result[0] == 'N' &&
                                result[1] == 'G')
                            {
                                string[] tmps = StringUtil.Split(JString.New(result), "\n");
                                if (1 < tmps.Length)
                                {
                                    errorCode_ = JInteger.ParseInt(tmps[1]);
                                }
                                if (2 < tmps.Length)
                                {
                                    errorText_ = tmps[2];
                                }
                                throwErrorText = true;
                                throw new System.IO.IOException();
                            }
                        }

                        // Example: a length of 120000 gives chunks {0,51200}, {51200,51200} and
                        // {102400,16800}, with taskMax_ 3. A length of 0 gives no chunks and an
                        // empty recv_.
                        int length = JInteger.ParseInt(JString.New(result));
                        if (length < 0)
                        {
                            throw new System.IO.IOException();
                        }
                        task_ = new Vector();
                        for (int i = 0; i < length; i += maxSize)
                        {
                            int len = maxSize;
                            if (i + len > length)
                            {
                                len = length - i;
                            }
                            ((Vector<object>)task_).Add(new int[] { i, len });
                        }
                        taskMax_ = ((Vector<object>)task_).Size();
                        recv_ = new byte[length];
                    }
                    while (((Vector<object>)task_).Size() > 0)
                    {
                        int[] item = (int[])((Vector<object>)task_).ElementAt(0);
                        byte[] result = Http.Connect(url + "&pos=" + item[0] + "&len=" + item[1], null, false);
                        if (1 < result.Length)
                        {
                            if (result[0] == 'N' &&
                                result[1] == 'G')
                            {
                                string[] tmps = StringUtil.Split(JString.New(result), "\n");
                                if (1 < tmps.Length)
                                {
                                    errorCode_ = JInteger.ParseInt(tmps[1]);
                                }
                                if (2 < tmps.Length)
                                {
                                    errorText_ = tmps[2];
                                }
                                throwErrorText = true;
                                throw new System.IO.IOException();
                            }
                        }
                        // A reply longer than requested, or one that would run past recv_, fails
                        // the transfer, which the user can retry.
                        if (result.Length > item[1] || item[0] + result.Length > recv_.Length)
                        {
                            throw new System.IO.IOException();
                        }
                        JSystem.Arraycopy(result, 0, recv_, item[0], result.Length);
                        ((Vector<object>)task_).RemoveElementAt(0);
                    }
                    // Only a named code is deleted after a complete download; the "save.bin" path
                    // leaves the server file in place.
                    if (StringEx.Length(recvDataId_) > 0)
                    {
                        Http.Connect(Config.URL_SP + "&ver=" + 122 + "&delete=" + recvDataId_ + ".bin", null, true);
                    }
                }

                succeed_ = true;
            }
            catch (System.Exception th)
            {
                // Unless the server sent an "NG" reply, the error code and URL come from Http's
                // last error.
                succeed_ = false;
                if (!throwErrorText)
                {
                    errorCode_ = Http.GetErrorCode();
                    errorText_ = Http.GetErrorUrl();
                }
                if (Config.PRINT)
                {
                    Log.Info(th);
                }
            }

            // Cleared last, after succeed_ and the error fields are set, because Update takes a
            // null th_ to mean the results are ready.
            th_ = null;
        }

        /// <summary>
        /// Clears every form and pushes one SpForm for the exception. It then runs frames until the
        /// manager has no forms. The target fps is restored after each frame, a UIException skips
        /// only that frame, and any other exception ends the loop.
        /// </summary>
        public static bool Show(System.Exception th)
        {
            try
            {
                FormManager man = FormManager.GetInstance();
                man.RemoveAllForms();
                man.Push(new SpForm(th));
                while (man.GetFormsNum() > 0)
                {
                    try
                    {
                        int fps = man.GetTargetFps();
                        man.Execute();
                        man.SetTargetFps(fps);
                    }
                    catch (UIException)
                    {
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return true;
        }

        /// <summary>
        /// Builds the upload queue for the row stored in send_. The version string is "122,"
        /// followed by record 1's ints[6], or "122,e" if record 1 cannot be read or parsed.
        /// </summary>
        internal void MakeSendDataTask()
        {
            String[] commands = (String[])((Vector<object>)commands_).ElementAt(send_);
            int index = JInteger.ParseInt(commands[0]);

            String ver = JString.ValueOf(122);
            try
            {
                if (StringEx.Length(ver) > 0)
                {
                    ver += ",";
                }
                byte[] work = RecordStore.ReadRecord(0, 1);
                Property pro = new Property(apdat.defSaveP_, apdat.defSaveI_, apdat.defSaveL_, apdat.defSaveS_, apdat.defSaveB_);
                pro.Load(work);
                pro.DisposeBin();
                ver += pro.ints[6];
            }
            catch (System.Exception)
            {
                ver += "e";
            }
            // A text report with platform, first-run value, version, the last error and save-error
            // strings, and a line naming what was sent: system, all, autoN or saveN (N counted
            // from 1).
            String info = "dev=" + apdat_.platform_;
            info += ("\nfirst" + apdat_.sysSave_.ints[12]);
            info += ("\nver" + ver);
            info += ("\nerr=" + apdat_.sysSave_.strs[2]);
            info += ("\nsaveErr=" + apdat_.sysSave_.strs[apdat.SYSSAVES_ERROR] + "\n");
            if (index == -1)
            {
                info += "system";
            }
            else if (index == -2)
            {
                info += "all";
            }
            else if ((index / 10) == 1)
            {
                info += "auto" + (index % 10 + 1);
            }
            else
            {
                info += "save" + (index % 10 + 1);
            }

            // Container header: "save", the version byte '0', then APPLI_TYPE, followed by the
            // index byte and length-prefixed blocks. It matches the parser in Update's receive
            // branch.
            ByteListOutputStream ostr = new ByteListOutputStream();
            StreamUtil.WriteByte(ostr, (sbyte)'s');
            StreamUtil.WriteByte(ostr, (sbyte)'a');
            StreamUtil.WriteByte(ostr, (sbyte)'v');
            StreamUtil.WriteByte(ostr, (sbyte)'e');
            StreamUtil.WriteByte(ostr, (sbyte)'0');
            StreamUtil.WriteByte(ostr, (sbyte)Config.APPLI_TYPE);
            if (index >= 0)
            {
                bool isAuto = ((index / 10) == 1);
                int idx = index % 10;
                // If the slot record cannot be read, the reason is added to the report and index
                // becomes -1, so a full backup is sent instead.
                try
                {
                    byte[] work = RecordStore.ReadRecord(0, 1 + idx);
                    StreamUtil.WriteByte(ostr, (sbyte)index);
                    StreamUtil.Write(ostr, work, true);
                }
                catch (System.Exception th)
                {
                    info += ("\nfailed-read[" + th.ToString() + "]");
                    index = -1;
                }
            }
            // Also reached after that fallback. Only the index byte for -1 is written, since the
            // failed slot read stopped before writing its own.
            if (index == -1)
            {
                StreamUtil.WriteByte(ostr, (sbyte)index);
                if (Config.APPLI_TYPE == 0)
                {
                    byte[] work = ScratchPad.ReadByteArray(0, 0, ScratchPad.GetSPSize(0));
                    StreamUtil.Write(ostr, work, true);
                }
                else
                {
                    RecordStore rs = null;
                    try
                    {
                        rs = RecordStore.OpenRecordStore(0);
                        int num = rs.GetNumRecords();
                        // Every record of store 0 is written in order from record 0. The receive
                        // path relies on that order to treat block 0 as the system record.
                        for (int i = 0; i < num; i++)
                        {
                            StreamUtil.Write(ostr, rs.ReadRecord(i), true);
                        }
                    }
                    finally
                    {
                        if (rs != null)
                        {
                            rs.CloseRecordStore();
                        }
                        rs = null;
                    }
                }
            }
            if (index == -2)
            {
                StreamUtil.WriteByte(ostr, (sbyte)index);
                byte[] work = null;
                work = ScratchPad.ReadByteArray(0, 0, ScratchPad.GetSPSize(0));
                StreamUtil.Write(ostr, work, true);
                work = null;
                work = ScratchPad.ReadByteArray(1, 0, ScratchPad.GetSPSize(1));
                StreamUtil.Write(ostr, work, true);
            }

            // The report goes first as file "info" with index "0", then the container in
            // 51200-byte "save" chunks numbered 0, 1, and so on. For example, 110000 bytes give
            // chunks of 51200, 51200 and 7600, and taskMax_ 4.
            int maxSize = 51200;
            task_ = new Vector();
            ((Vector<object>)task_).Add(new object[] { StringEx.GetBytes(info), "info", "0" });
            for (int i = 0, ii = 0; i < ostr.Size(); i += maxSize, ii++)
            {
                int len = ostr.Size() - i;
                if (len > maxSize)
                {
                    len = maxSize;
                }
                ((Vector<object>)task_).Add(new object[] { ostr.ToByteArray(i, len), "save", JString.ValueOf(ii) });
            }
            taskMax_ = ((Vector<object>)task_).Size();
        }

        /// <summary>
        /// Keeps only the high 16 bits, so every tag 131072|i from Draw_ matches case 131072 and
        /// the current row is returned.
        /// </summary>
        public override int GetTouchValue(int type, int index)
        {
            type = (int)(type & 0xFFFF0000L);
            switch (type)
            {
                case 131072:
                    {
                        return select_;
                    }
            }
            return base.GetTouchValue(type, index);
        }

        /// <summary>
        /// A tap on a row tagged 131072|i arrives here with that row's value, which selects it.
        /// Other types go to the base form.
        /// </summary>
        public override void SetTouchValue(int type, int value)
        {
            type = (int)(type & 0xFFFF0000L);
            switch (type)
            {
                case 131072:
                    {
                        select_ = value;
                        break;
                    }
                default:
                    {
                        base.SetTouchValue(type, value);
                        break;
                    }
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
