/*
 * Recovers from a failed record write by freeing memory and retrying the flush, then reloading
 * what was freed. Each table row pairs a marker with a resource manager and the record numbers to
 * reload. For each row, the manager is disposed, the GC is run and the stream is flushed; success
 * stops the loop, and failure on the last row returns false. Whatever the outcome, finally reloads
 * the sound records for the rows attempted.
 */
using java.io;
using java.lang;
using kairo.common.cfg;
using kairo.unity.ui;
using kairo.unity.io;
using kairo.unity.util;
using ext.util;

namespace main {
    ///-----------------------------------------------------------------------------
    /// <summary>
    /// セーブデータ復元失敗時処理クラス
    /// </summary>
    /// <remarks></remarks>
    ///-----------------------------------------------------------------------------
    public class RecordStoreResume : RecordStoreListener {
        public RecordStoreResume() {
        }

        public bool OnWriteRecordError(DataOutputStream dos, System.Exception err) {
            AppData data = AppData.GetInstance();
            JInteger step0 = new JInteger(0);
            // There is one row: the step0 marker, data.resCom_, and record number 3 to reload.
            object[][] list = new object[][] {
                new object[] {step0, data.resCom_, new int[] { 3, }, },
            };
            // Counts the rows attempted. It starts at 1 and rises with i, so a break at i = 0
            // leaves it at 1 for the finally block.
            int steps = 1;

            try {
                for (int i = 0; i < list.Length; i++, steps++) {
                    if (Config.PRINT) {
                        Log.Info("書き込み失敗:step-" + i);
                    }
                    JInteger step = (JInteger)list[i][0];
                    // Rows are matched by reference to the step0 object.
                    if (step == step0) {
                        // A null manager skips the row entirely, including the flush attempt.
                        if (list[i][1] == null) {
                            continue;
                        }
                        ResourceManager rm = (ResourceManager)list[i][1];
                        if (rm == null) {
                            continue;
                        }
                        rm.Dispose(true);
                    }
                    Lib.Gc();
                    try {
                        // A successful flush ends the retries.
                        dos.Flush();
                        break;
                    } catch (System.Exception) {
                        // Failure on the last row returns false, though C# still runs the finally
                        // reload first.
                        if (i == list.Length - 1) {
                            return false;
                        }
                    }
                }
            } finally {
                // Clamped because the loop increment can push steps past the row count.
                if (steps > list.Length) {
                    steps = list.Length;
                }
                for (int i = 0; i < steps; i++) {
                    JInteger step = (JInteger)list[i][0];
                    if (step == step0) {
                        ResourceManager rm = (ResourceManager)list[i][1];
                        int[] sound = (int[])list[i][2];
                        if (rm == null) {
                            continue;
                        }
                        for (int j = 0; j < sound.Length; j++) {
                            try {
                                // Each record is reloaded with LoadStart mode 3, and a failed
                                // reload is ignored.
                                rm.LoadStart(RecordStore.ReadRecord(1, sound[j]), 3);
                            } catch (System.Exception) {
                            }
                        }
                    }
                }
            }

            return true;
        }
    }
}
