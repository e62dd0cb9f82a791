/*
 * Part of AppData that saves and loads the system record and the per-slot game records, and also
 * holds drawing, text, number-formatting and server-URL helpers. System-wide state lives in the
 * sysSave_ Property and the current slot in save_. LoadGame refreshes sysSave_, reads the slot
 * record, then deserializes shared sections from sysSave_ before the slot sections from save_, in
 * a fixed order. _saveGame writes the same sections in the matching order, stores the slot record,
 * updates the slot summary in sysSave_ and calls SaveSystem. SerializeData and DeserializeData
 * share one section format used by both lists of data tables.
 */
using System;
using java.io;
using kairo.unity.util;
using kairo.unity.ui;
using kairo.unity.io;
using data;
using java.util;
using java.lang;
using game;
using kairo.unity.native;
using kairo.unity.math;
using ext.util;
using kairo.common.cfg;
using surface;
using form;
using kairo.unity.resource;
using system;

namespace main{
public partial class AppData : SaveRecorder {

	// 木枠付き描画
	public static void DrawShadedBox(Graphics g, int x, int y, int w, int h, int borderColor, int bgColor, int shadeColor) {
		// The shade is drawn at full size and the border one pixel smaller on top of it, so the
		// shade stays visible only along the right and bottom edges. The fill then covers the
		// inside.
		g.SetColor(shadeColor);
		g.DrawRect(x, y, w, h);
		g.SetColor(borderColor);
		g.DrawRect(x, y, w - 1, h - 1);
		g.SetColor(bgColor);
		g.FillRect(x + 1, y + 1, w - 2, h - 2);
	}

	/// <summary>
	/// 通信エラー発生時の文字が設定されているならそれを返す
	/// 未設定の時はデフォルト文字列
	/// </summary>
	/// <returns>通信エラー発生時にセットされていたエラー文字</returns>
	public string GetHttpErrorText() {
		// A null from Http means no error text was recorded, so a fixed default message is used
		// instead.
		string errorText = Http.GetErrorText();
		if (errorText == null) {
			errorText = "通信を許可し電波状況\nを確認して下さい";
		}
		return errorText;
	}

	// 素材描画(反転付き)
	public void DrawSebFlip(Graphics g, int x, int y, ResourceManager res, int sebId, int frame, int flipmode) {
		// Each sprite row holds an image index at element 1, where a negative value means the row
		// is skipped. Elements 2 to 5 are passed through to DrawImage, and elements 6 and 7 are
		// offsets added to x and y.
		Seb seb = res.seb[sebId];

		int[][] sprites = seb.GetSprites(frame);
		foreach (int[] spLocal in sprites) {
			if (spLocal[1] < 0) {
				continue;
			}
			// The flip mode is set before each image and reset right after it, so it does not leak
			// into other drawing on the same Graphics.
			g.SetFlipMode(flipmode);
			g.DrawImage(res.img[spLocal[1]], x + spLocal[6], y + spLocal[7], spLocal[2], spLocal[3],
				spLocal[4], spLocal[5]);
			g.SetFlipMode();
		}
	}

	/// <summary>
	/// 名簿の表示優先度取得
	/// </summary>
	/// <returns>表示優先度</returns>
	public int GetPriority() {
		// Before any game is loaded save_ is null, and the priority is 0.
		if (this.save_ == null) {
			return 0;
		}
		return save_.ints[SAVEI_PRIORITY];
	}

	// データ初期化
	public void InitSystemSaveData() {
		// The Property is rebuilt from the default tables. On platforms whose name starts with
		// "ap", MUTE_SE forces the SE setting to 0; LoadSystem loads stored data on top of these
		// defaults.
		this.sysSave_ = new Property(defSysSaveP_, defSysSaveI_, defSysSaveL_, defSysSaveS_, defSysSaveB_);
		if (Config.MUTE_SE && platform_.StartsWith("ap")) {
			sysSave_.ints[SYSSAVEI_SOUND_SE] = 0;
		}
	}

	/// <summary>
	/// When data is null the stored system record is read. The method returns false only when the
	/// store holds no records, and any read or parse exception propagates after the store is
	/// closed.
	/// </summary>
	public bool LoadSystem(byte[] data = null) {
		RecordStore file = null;
		try {
			if (data == null) {
				file = RecordStore.OpenRecordStore(RecordStore.FILE_SYSTEM);
				if (file.GetNumRecords() == 0) {
					return false;
				}
				data = RecordStore.ReadRecord(RecordStore.FILE_SYSTEM, RecordStore.INDEX_SYSTEM);
			}
			InitSystemSaveData();
			sysSave_.Load(data);
			// The stored version is normalised to 1 whatever value was loaded.
			if (sysSave_.ints[SYSSAVEI_SAVE_DATA_VERSION] != 1) {
				sysSave_.ints[SYSSAVEI_SAVE_DATA_VERSION] = 1;
			}
		} finally {
			if (file != null) {
				file.CloseRecordStore();
				file = null;
			}
		}
		return true;
	}

	/// <summary>
	/// Runs under SaveSystemLockObj_ so concurrent system saves cannot interleave their record
	/// writes.
	/// </summary>
	override public void OnSaveSystem() {
		lock (SaveSystemLockObj_) {
			RecordStore file = null;
			try {
				file = RecordStore.OpenRecordStore(RecordStore.FILE_SYSTEM);
				try {
					// The current record is copied to the backup index only if it parses as a
					// system Property. On any failure the backup is skipped silently and the
					// previous backup is kept.
					byte[] savedSystem = file.ReadRecord(RecordStore.INDEX_SYSTEM);
					Property savePro = new Property(defSysSaveP_, defSysSaveI_, defSysSaveL_, defSysSaveS_, defSysSaveB_);
					savePro.Load(savedSystem);
					file.WriteRecord(RecordStore.INDEX_SYSTEM_BACKUP, savedSystem);
				} catch (Exception) {
				}
				system.BririlinService service = system.BririlinService.GetInstance();
				if (service.IsInit()) {
					sysSave_.bins[SYSSAVEB_BRIRILIN_SERVICE] = service.Write();
				}
				// テクスチャアトラス情報
				sysSave_.bins[SYSSAVE_B_IMAGE_ATLAS] = SerializeImageAtlas();
				// A game version of -1 is replaced with the running APP_VERSION once; a stored
				// version is never overwritten here.
				if (sysSave_.ints[SYSSAVEI_GAME_VER] == -1) {
					sysSave_.ints[SYSSAVEI_GAME_VER] = ResourceRequest.APP_VERSION;
				}
				byte[] systemData = sysSave_.ToByteArray();

				file = RecordStore.OpenRecordStore(RecordStore.FILE_SYSTEM);
				// The same bytes go to the main index, the rollback index and the "sys"
				// preference.
				file.WriteRecord(RecordStore.INDEX_SYSTEM, systemData);
				file.WriteRecord(RecordStore.INDEX_SYSTEM_ROLLBACK, systemData);
				BririlinPlugin.PutPreference("sys", systemData);
				Log.Info("system save size = " + systemData.Length + "byte");
			} finally {
				if (file != null) {
					file.CloseRecordStore();
				}
				file = null;
			}
		}
	}
		
	/// <summary>
	/// Pairs each per-slot data table with its save_.bins index for SerializeData and
	/// DeserializeData. An entry whose first element is not a BaseData array is skipped.
	/// </summary>
	object[][] GetDataList() {
		return new object[][]
		{
			new object[] {characters_, SAVEBIN_SAVE_CHAR},
			new object[] {chipModels_, SAVEBIN_SAVE_CHIPMODEL},
			new object[] {itemData_, SAVEBIN_SAVE_ITEM},
			new object[] {carModels_, SAVEBIN_SAVE_CARMODEL},
			new object[] {routeData_, SAVEBIN_SAVE_ROUTE},
			new object[] {researchData_, SAVEBIN_SAVE_RESEARCH},
			new object[] {mapList_, SAVEBIN_SAVE_MAP_LIST},
			new object[] {eventData_, SAVEBIN_SAVE_EVENT},
			new object[] {seasonEventData_, SAVEBIN_SAVE_SEASON_EVENT},
		};
	}

	/// <summary>
	/// Same pairing for tables stored in sysSave_ and shared by all slots. Route, map list and
	/// season event data are per-slot only, while tutorial and mission data are shared only.
	/// </summary>
	object[][] GetShareDataList() {
		return new object[][]
		{
			new object[] {characters_, SYSSAVEB_CHARACTER_DATA},
			new object[] {chipModels_, SYSSAVEB_CHIPMODEL_DATA},
			new object[] {itemData_, SYSSAVEB_ITEM_DATA},
			new object[] {carModels_, SYSSAVEB_CARMODEL_DATA},
			new object[] {researchData_, SYSSAVEB_RESEARCH_DATA},
			new object[] {eventData_, SYSSAVEB_EVENT_DATA},
			new object[] {tutorialData_, SYSSAVEB_TUTO_DATA},
			new object[] {missionData_, SYSSAVEB_MISSION_DATA},
		};
	}

	public void LoadShareData() {
		// share is true, so each entry is read with DeserializeShare.
		DeserializeData(GetShareDataList(), sysSave_, true);
	}

	/// <summary>
	/// ゲームデータのロード
	/// </summary>
	/// <param name="slot">セーブスロット</param>
	/// <param name="data">ロードデータ, null時は保存場所からデータロード</param>
	public void LoadGame(int slot, byte[] data = null) {
		// The order matters. SaveSystem then LoadSystem makes sysSave_ match the stored record.
		// Shared sections are read before slot sections. The map is read before Setup, and humans
		// are read after it because each Human is built with map_. DeserializeHumanFinal needs the
		// map's elevators to exist.
		RecordStore file = null;
		ByteArrayInputStream bais = null;
		try {
			SaveSystem();
			LoadSystem();
			try {
				file = RecordStore.OpenRecordStore(RecordStore.FILE_SYSTEM);
				if (data == null) {
					// Slot records start at index 1, so slot 0 is record 1.
					data = RecordStore.ReadRecord(RecordStore.FILE_SYSTEM, 1 + slot);
				}
				save_ = new Property(defSaveP_, defSaveI_, defSaveL_, defSaveS_, defSaveB_);
				save_.Load(data);
				Log.Info("セーブデータバージョン = " + apdat_.save_.ints[SAVEI_VERSION]);

				LoadShareData();

				bais = new ByteArrayInputStream(sysSave_.bins[SYSSAVEB_GAME]);
				game_.DeserializeShare(bais);
				bais.Close();
				bais = new ByteArrayInputStream(sysSave_.bins[SYSSAVEB_MAIL_BLOCK]);
				MailManager.DeserializeShare(bais);
				bais.Close();

				bais = new ByteArrayInputStream(sysSave_.bins[SYSSAVE_B_IMAGE_ATLAS]);
				DeserializeData(GetDataList(), save_, false);

				bais = new ByteArrayInputStream(save_.bins[SAVEB_MAP]);
				map_ = new Map();
				map_.Deserialize(bais);
				bais.Close();
				bais = new ByteArrayInputStream(save_.bins[SAVEB_TRAIN]);
				TrainManager.GetInstance().Deserialize(bais);
				bais.Close();
				BalanceRecordManager.GetInstance().Deserialize(save_.bins[SAVEB_BALANCE]);
				bais = new ByteArrayInputStream(save_.bins[SAVEB_CUSTOMER]);
				customerSlots_ = Lib.DeserializeIntDoubleArray(bais);
				bais.Close();

				bais = new ByteArrayInputStream(save_.bins[SAVEB_GAME]);
				game_.Deserialize(bais);
				bais.Close();

				bais = new ByteArrayInputStream(save_.bins[SAVEB_RESEARCH]);
				ResearchManager.GetInstance().Deserialize(bais);
				bais.Close();
				bais = new ByteArrayInputStream(save_.bins[SAVEB_MAIL]);
				MailManager.Deserialize(bais);
				bais.Close();
				// The delay event section is an int count followed by that many serialized
				// DelayEvent entries.
				this.delayEvents_ = new Vector<DelayEvent>();
				bais = new ByteArrayInputStream(save_.bins[SAVEB_DELAY_EVENT]);
				int ns = StreamUtil.ReadInt(bais);
				for (int i = 0; i < ns; ++i) {
					DelayEvent d = new DelayEvent();
					d.Deserialize(bais);
					delayEvents_.Add(d);
				}
				bais.Close();

				map_.Setup();

				map_.allHumans_ = new Vector<Human>();
				bais = new ByteArrayInputStream(save_.bins[SAVEB_MAN]);
				ns = StreamUtil.ReadInt(bais);
				for (int i = 0; i < ns; ++i) {
					game.Human human = new Human(map_);
					human.Deserialize(bais);
					map_.allHumans_.Add(human);
				}
				bais.Close();
				DeserializeHumanFinal();

				Property sysGame = GetSysGame(GetCurrentMapDataId());
				// Build history comes from the per-map system Property. When it is absent,
				// FLOOR_MAX entries of -1 are created.
				buildHistory_ = Lib.ByteArrayToIntArray(sysGame.bins[SYSMAP_B_BUILD_HISTORY]);
				if (buildHistory_ == null) {
					buildHistory_ = Lib.CreateIntArray(MapLayout.FLOOR_MAX, -1);
				}
				UpdateCharasCurrentNum();

				ResearchManager.GetInstance().UpdateSkillValues();

				system.BririlinService service = system.BririlinService.GetInstance();
				service.LoadGame(save_.bins[SAVEB_BRIRILIN_SERVICE]);

				// Resetting the start time means _saveGame adds play time only from this load
				// onward.
				sysSave_.lngs[SYSSAVEL_PLAY_START_TIME] = GetTimeMillis();
				ChangeResolution();
				ChangeHumanDrawCut();
				// 人数条件のイベント，前回のロードの時に起こされている事あり
				// その続き処理
				MapData md = map_.GetMapData();
				// The saved population target has already been reached by the map, so it moves to
				// the next target. For example, SAVEI_POP_EVENT_PROGPROP = 3 reads
				// popEventData_[2].population_ for this map's id, which means the stored prop id
				// must be at least 1.
				if (save_.ints[SAVEI_POP] <= md.population_) {
					int propId = save_.ints[SAVEI_POP_EVENT_PROGPROP];
					PopEventData pData = popEventData_[propId - 1];
					save_.ints[SAVEI_POP] = pData.population_[md.id_];
				}
				// The tutorial flag follows the loaded game mode.
				if (save_.ints[SAVEI_GAME_MODE] == DEF_GAMEMODE_SHINKIGIZI) {
					sysSave_.ints[SYSSAVEI_TUTORIAL] = 1;
				} else {
					sysSave_.ints[SYSSAVEI_TUTORIAL] = 0;
				}
				if (!IsMenuOpen(MENU_TYPE_TITLE)) {
					OpenMenu(MENU_TYPE_TITLE, true);
				}
			} finally {
				if (file != null) {
					file.CloseRecordStore();
				}
				file = null;
			}
		} finally {
			if (bais != null) {
				bais.Close();
				bais = null;
			}
			if (file != null) {
				file.CloseRecordStore();
				file = null;
			}
		}
		// parsed済みのバイト配列をクリアする
		for (int i = 0; i < save_.bins.Length; ++i) {
			save_.bins[i] = new byte[0];
		}
	}

	/// <summary>
	/// Elevator queues are not serialized, so they are rebuilt from each human's state after all
	/// humans are loaded.
	/// </summary>
	void DeserializeHumanFinal() {
		// エレベータ状態データのみ後から所属情報を組み直す
		foreach (Human man in map_.allHumans_) {
			if (man.state_ == HumanState.GO_TO_FACILITY_ELV) {
				Elevator elv = map_.GetElevator(man.floor_, man.queueXi_, man.queueYi_);
				// With no elevator at the queue position, the human's script is dropped and they
				// walk to a new facility chosen from the chip they stand on. Otherwise a request
				// for their floor is re-registered.
				if (elv == null) {
					man.ClearScript();
					man.ChangeState(HumanState.WALK);
					man.GoToNextFacility(map_.GetMapChip(man.floor_, man.x_, man.y_));
				}
				else {
					elv.OnRequest(man.floor_);
				}
			}
		}
		// 待機していた人
		foreach (Human man in map_.allHumans_) {
			if (man.state_ == HumanState.WAIT) {
				// A waiting human is added to the elevator found at the parent chip of their
				// current map chip.
				MapChip facility = map_.GetMapChip(man.floor_, man.x_, man.y_);
				if (facility != null) {
					facility = facility.GetParent();
					Elevator elv = map_.GetElevator(facility.floor_, facility.xi_, facility.yi_);
					if (elv != null) {
						elv.AddHuman(man);
					}
				}
			}
		}
	}

	/// <summary>
	/// ゲームロード後に通る処理
	/// </summary>
	public void OnGameLoaded() {
	}

	/// <summary>
	/// After an out-of-memory error, unused images are unloaded, GC runs and the save is retried
	/// once. A second failure propagates.
	/// </summary>
	public override void OnSaveGame(bool auto) {
		try {
			_saveGame();
		} catch (System.OutOfMemoryException) {
			if (Config.PRINT) {
				Lib.Log("------ oom save ------");
			}
			// オンメモリの場合
			// 不要な画像アンロード
			Lib.AllUnuseImage();
			Lib.Gc();
			// セーブ再実行
			_saveGame();
		}
	}

	// ゲームシステムのセーブ
	void _saveGame() {
		RecordStore file = null;
		ByteArrayOutputStream baos = null;
		try {
			// 前回のセーブデータを退避 (バックアップ)
			{
				// The previous slot record at 1 + slot is copied to SLOT_MAX + 2 + slot, but only
				// if it parses. Any failure, including a missing record, is ignored.
				file = RecordStore.OpenRecordStore(RecordStore.FILE_SYSTEM);
				// 前回のセーブデータを退避 (バックアップ)
				byte[] before = file.ReadRecord(1 + currentSaveSlot_);
				Property p = new Property(defSaveP_, defSaveI_, defSaveL_, defSaveS_, defSaveB_);
				p.Load(before);
				file.WriteRecord(SLOT_MAX + 2 + currentSaveSlot_, before);
			}
		} catch (Exception) {
		} finally {
			if (file != null) {
				file.CloseRecordStore();
				file = null;
			}
		}

		// saveLine_ counts completed steps, including one per table list in SerializeData. On
		// failure it is stored with the error to show which step threw.
		saveLine_ = 0;
		try {
			save_.ints[SAVEI_VERSION] = 1;
			// Shared tables go to sysSave_, and each block is serialized into a fresh stream,
			// mirroring the read order in LoadGame.
			SerializeData(GetShareDataList(), sysSave_, true);
			saveLine_++;
			baos = new ByteArrayOutputStream();
			game_.SerializeShare(baos);
			sysSave_.bins[SYSSAVEB_GAME] = baos.ToByteArray();
			saveLine_++;
			baos = new ByteArrayOutputStream();
			MailManager.SerializeShare(baos);
			sysSave_.bins[SYSSAVEB_MAIL_BLOCK] = baos.ToByteArray();
			saveLine_++;
			SerializeData(GetDataList(), save_, false);
			saveLine_++;
			baos = new ByteArrayOutputStream();
			maps_[0].Serialize(baos);
			save_.bins[SAVEB_MAP] = baos.ToByteArray();
			saveLine_++;
			baos = new ByteArrayOutputStream();
			TrainManager.GetInstance().Serialize(baos);
			save_.bins[SAVEB_TRAIN] = baos.ToByteArray();
			saveLine_++;
			save_.bins[SAVEB_BALANCE] = BalanceRecordManager.GetInstance().Serialize();
			saveLine_++;
			baos = new ByteArrayOutputStream();
			Lib.SerializeIntDoubleArray(baos, customerSlots_);
			save_.bins[SAVEB_CUSTOMER] = baos.ToByteArray();
			saveLine_++;

			baos = new ByteArrayOutputStream();
			game_.Serialize(baos);
			save_.bins[SAVEB_GAME] = baos.ToByteArray();
			saveLine_++;
			baos = new ByteArrayOutputStream();
			ResearchManager.GetInstance().Serialize(baos);
			save_.bins[SAVEB_RESEARCH] = baos.ToByteArray();
			saveLine_++;
			baos = new ByteArrayOutputStream();
			MailManager.Serialize(baos);
			save_.bins[SAVEB_MAIL] = baos.ToByteArray();
			saveLine_++;
			baos = new ByteArrayOutputStream();
			StreamUtil.WriteInt(baos, delayEvents_.Size());
			foreach (DelayEvent dv in delayEvents_) {
				dv.Serialize(baos);
			}
			save_.bins[SAVEB_DELAY_EVENT] = baos.ToByteArray();
			saveLine_++;
			baos = new ByteArrayOutputStream();
			// Humans are written as an int count followed by each human, matching the loop in
			// LoadGame.
			StreamUtil.WriteInt(baos, this.map_.allHumans_.Size());
			foreach (Human hum in map_.allHumans_) {
				hum.Serialize(baos);
			}
			save_.bins[SAVEB_MAN] = baos.ToByteArray();
			saveLine_++;

			system.BririlinService service = system.BririlinService.GetInstance();
			save_.bins[SAVEB_BRIRILIN_SERVICE] = service.WriteGame();
			saveLine_++;
			long t = GetTimeMillis();
			// Only the time since the last start mark is added, then the mark moves to now, so
			// repeated saves never count the same interval twice.
			sysSave_.lngs[SYSSAVEL_TOTAL_PLAY_TIME] += t - sysSave_.lngs[SYSSAVEL_PLAY_START_TIME];
			sysSave_.lngs[SYSSAVEL_PLAY_START_TIME] = t;
			Log.Info("save data version = " + save_.ints[SAVEI_VERSION]);
			byte[] saveData = save_.ToByteArray();
			file = RecordStore.OpenRecordStore(RecordStore.FILE_SYSTEM);
			// The slot record is written to its main index, to a rollback index offset by the
			// slot, and to the "save" + slot preference.
			file.WriteRecord(1 + currentSaveSlot_, saveData);
			file.WriteRecord(RecordStore.INDEX_SYSTEM_ROLLBACK + 1 + currentSaveSlot_, saveData);
			BririlinPlugin.PutPreference("save" + currentSaveSlot_, saveData);

			saveLine_++;

			sysSave_.ints[SYSSAVEI_LAST_SAVE_SLOT] = currentSaveSlot_;
			Property saveslot = sysSave_.pros[currentSaveSlot_];
			// The date is packed as year*10000 + month*100 + day. For example, year 2, month 11,
			// day 7 gives 21107.
			saveslot.ints[SAVESLOTI_DATE] = GetYear() * 100 * 100 + save_.ints[SAVEI_MONTH] * 100 + save_.ints[SAVEI_DAY];
			saveslot.ints[SAVESLOTI_YEAR] = GetYear();
			saveslot.ints[SAVESLOTI_MONTH] = save_.ints[SAVEI_MONTH];
			saveslot.ints[SAVESLOTI_POP] = save_.ints[SAVEI_POP];
			saveslot.strs[SAVESLOTS_FUNDS] = JString.ValueOf(GetMoney());
			saveslot.bins[SAVESLOTB_BUILD_HISTORY] = Lib.IntArrayToByteArray(buildHistory_);
			saveLine_++;
			// Called only after the shared sections and the slot summary are set in sysSave_.
			SaveSystem();
			saveLine_++;

			if (Config.PRINT) {
				int size = save_.ToByteArray().Length;
				// The fraction is size%1024*100/1024. For example, 1536 bytes prints "1.50kb".
				Log.Info("save:" + size + "byte (" + (size / 1024) + "." + (size % 1024 * 100 / 1024) + "kb)");
			}
			saveLine_++;
			Log.Info("save count max = " + saveLine_);
		} catch (Exception ex) {
			// The step counter and exception text are stored, and a system save is attempted so
			// they persist. Errors from that attempt are ignored before the original exception is
			// rethrown.
			apdat_.sysSave_.strs[SYSSAVES_ERROR] = "saveLine: " + saveLine_
				+ ", " + ex.ToString();
			try {
				SaveSystem();
			} catch (Exception) {
				// ignored
			}
			if (Config.PRINT) {
				Lib.Log("セーブエラー: " + saveLine_);
			}
			throw ex;
		} finally {
			if (baos != null) {
				baos.Close();
				baos = null;
			}
			if (file != null) {
				file.CloseRecordStore();
				file = null;
			}
		}
		if (Config.DEBUG) {
			// シリアライズテスト
			if (loadAfterSave_) {
				LoadGame(this.sysSave_.ints[SYSSAVEI_LAST_SAVE_SLOT]);
                Log.Println("Loaded");
                Log.Println("currentSaveSlot_ = " + currentSaveSlot_);
                Log.Println("SYSSAVEI_LAST_SAVE_SLOT = " + this.sysSave_.ints[SYSSAVEI_LAST_SAVE_SLOT]);
                Log.Println("SYSSAVEI_CURRENT_SAVE = " + this.sysSave_.ints[SYSSAVEI_CURRENT_SAVE]);
			}
		}
	}

	/// <summary>
	/// Reads sections written by SerializeData: a short entry count, then for each entry a short
	/// index, an int byte length and the payload. The length is used only to skip entries, so each
	/// Deserialize call must consume exactly its own bytes.
	/// </summary>
	void DeserializeData(object[][] dataList, Property property, bool share) {
		// ロード
		for (int j = 0; j < dataList.Length; ++j) {
			BaseData[] datas = dataList[j][0] as BaseData[];
			int savebin = (int)dataList[j][1];
			if (datas == null) {
				continue;
			}
			ByteArrayInputStream bais = new ByteArrayInputStream(property.bins[savebin]);
			try {
                int entryCount = StreamUtil.ReadShort(bais);
				for (int i = 0; i < entryCount; ++i) {
					int idl = StreamUtil.ReadShort(bais);
					int lenl = StreamUtil.ReadInt(bais);

					// An entry whose index is beyond the table or whose slot is null is skipped by
					// its stored length, so data saved with more entries than the current tables
					// still loads.
					if (idl < datas.Length && datas[idl] != null) {
						if (share) {
							datas[idl].DeserializeShare(bais);
						} else {
							// Slot data gets the Deserialized hook right after its bytes are read;
							// shared data does not.
							datas[idl].Deserialize(bais);
                                                        datas[idl].Deserialized();
						}
					} else {
                                            
						// インデックス超過やデータ未生成状態の場合
						// デコードせず無視
						bais.Skip(lenl);
					}
				}
				bais.Close();
            } catch (Exception ex) {
                // The table type is logged before rethrowing so a corrupt section can be
                // identified.
                Log.Println("data type = " + datas.GetType().Name);
                throw ex;
            }
		}
	}

	// テンプレートクラスを用いたシリアライズの共通処理
	void SerializeData(object[][] dataList, Property property, bool share) {
		ByteArrayOutputStream baosl = new ByteArrayOutputStream();
		ByteArrayOutputStream baos = new ByteArrayOutputStream();
		for (int j = 0; j < dataList.Length; ++j) {
			BaseData[] datas = dataList[j][0] as BaseData[];
			int savebin = (int)dataList[j][1];
			if (datas == null) {
				continue;
			}
			baosl.Reset();
			int exCount = 0;
			for (int i = 0; i < datas.Length; ++i) {
				if (datas[i] != null) {
					exCount++;
				}
			}
			StreamUtil.WriteShort(baosl, (short) exCount);

			for (int i = 0; i < datas.Length; ++i) {
				if (datas[i] == null) {
					continue;
				}
				// Both streams are reused through Reset, so each entry's payload and each section
				// start empty.
				baos.Reset();
				if (share) {
					datas[i].SerializeShare(baos);
				} else {
					datas[i].Serialize(baos);
				}
				byte[] dataDat = baos.ToByteArray();
				StreamUtil.WriteShort(baosl, (short) i);
				StreamUtil.WriteInt(baosl, dataDat.Length);
				StreamUtil.Write(baosl, dataDat);
			}
			property.bins[savebin] = baosl.ToByteArray();
			saveLine_++;
		}
		baos.Close();
	}

	/// <summary>
	/// Atlas info is written as an int count, then for each atlas its int index and hint string.
	/// </summary>
	private byte[] SerializeImageAtlas() {
		ByteArrayOutputStream baos = new ByteArrayOutputStream();
		ImageAtlasManager manager = ImageAtlasManager.GetInstance();
		int atlasCount = manager.GetAtlasCount();
		StreamUtil.WriteInt(baos, atlasCount);
		for(int i = 0; i < atlasCount; ++i) {
			ImageAtlas info = manager.GetAtlas(i);
			// どことなく冗長なのは今後色んな拡張する予定で
			StreamUtil.WriteInt(baos, i);
			StreamUtil.WriteString(baos, info.GetHint());
		}
		return baos.ToByteArray();
	}

	// 改行コードLTFを用いた言語切換用の文字列を返す
	public static string LT(string text) {
		// Each LT overload translates through Language.TranslateText. The argument forms then pass
		// the translated text and the argument to StringUtil.Replace, with a long first converted
		// to a string.
		return Language.TranslateText(text, true);
	}

	public static string LT(string text, long arg) {
		text = Language.TranslateText(text, true);
		return StringUtil.Replace(text, JString.ValueOf(arg));
	}

	public static string LT(string text, string arg) {
		text = Language.TranslateText(text, true);
		return StringUtil.Replace(text, arg);
	}

	
	/// <summary>
	/// 最高スコアを取得
	/// </summary>
	/// <returns>最高スコア</returns>
	public long GetHighScore() {
		// High scores are kept in sysSave_, so they are shared across save slots.
		return sysSave_.lngs[SAVEDATAL_HIGH_SCORE];
	}

	/// <summary>
	/// 最高スコアをセット
	/// </summary>
	/// <param name="score">最高スコア</param>
	public void SetHighScore(long score) {
		sysSave_.lngs[SAVEDATAL_HIGH_SCORE] = score;
	}

	public long GetNetHighScore() {
		return sysSave_.lngs[SAVEDATAL_HIGH_SCORE_NET];
	}

	public void SetNetHighScore(long score) {
		sysSave_.lngs[SAVEDATAL_HIGH_SCORE_NET] = score;
	}
	public long GetMoneyHighScore() {
		return sysSave_.lngs[SAVEDATAL_HIGH_SCORE_MONEY];
	}
	
	public void SetMoneyHighScore(long score) {
		sysSave_.lngs[SAVEDATAL_HIGH_SCORE_MONEY] = score;
	}
	
	public long GettMoneyNetHighScore() {
		return sysSave_.lngs[SAVEDATAL_HIGH_SCORE_MONEY_NET];
	}
	
	public void SettMoneyNetHighScore(long score) {
		sysSave_.lngs[SAVEDATAL_HIGH_SCORE_MONEY_NET] = score;
	}
	
	/// <summary>
	/// dirディレクトリからファイルの取得を行う
	/// </summary>
	/// <returns>取得したバイト配列</returns>
	/// <param name="dir">指定フォルダ</param>
	// ファイルコネクション呼び出し
	public byte[][] PhpDlFile(string dir, string file) {
		// A null dir omits the folder part. For example, dir "a" and file "b" gives URL_DATA +
		// "a/b.dat".
		string url = Config.URL_DATA + (dir == null ? string.Empty : dir + "/") +
			file + ".dat";
		return Http.Connect(url, null, false, true);
	}

	public string CgiRegistScoreURL(string m, string s, string r) {
		m = MakeQuery("&m=", m);
		s = MakeQuery("&s=", s);
		r = MakeQuery("&r=", r);
		// Each URL builder appends "&ver=" and the app version, then each non-null parameter in a
		// fixed order.
		return Config.URL_REGIST_SCORE + "&ver=" + ResourceRequest.APP_VERSION + m + s + r;
	}

	/// <summary>
	/// ランキングを取得できるURLを生成する
	/// </summary>
	/// <returns>ランキング情報取得用URL</returns>
	/// <param name="m">データ本体</param>
	/// <param name="r">ランキング上限</param>
	/// <param name="p">オフセット(0~)</param>
	public string CgiRankingURL(string m, string r, string p) {
		m = MakeQuery("&m=", m);
		r = MakeQuery("&r=", r);
		p = MakeQuery("&p=", p);

		return Config.URL_RANKING + "&ver=" + ResourceRequest.APP_VERSION + m + r + p;
	}

	public static string MakeQuery(string query, string param) {
		// A null parameter drops the whole pair. For example, ("&m=", "5") gives "&m=5", and
		// ("&m=", null) gives "".
		if (param == null) {
			return string.Empty;
		}
		return query + param;
	}

	// 金額に「円」を付加して、一桁ごとにカンマを打ち込んだ文字列を生成
	public static string YEN(long value) {
		return YEN(value, true);
	}
	public static string YEN(long value, bool comma) {
		return YEN("円", value, comma);
	}
	public static string YEN(string text, long value) {
		return YEN(text, value, true);
	}
	public static string YEN(string text, long value, bool comma) {
		// With the 万 suffixes, the suffix is added only in Japanese and other languages get the
		// bare number. Any other suffix is used in Japanese, while other languages get "G". For
		// example, 1234567 gives "1,234,567円" or "1,234,567G".
		if (text.Equals("万円") || text.Equals("万")) {
			return Language.Japanese() ? ((comma ? Comma(value) : ""+ value) + text) : 
				 (comma ? Comma(value) : ""+ value);
		}
		return Language.Japanese() ? ((comma ? Comma(value) : ""+ value) + text) : 
			((comma ? Comma(value) : ""+ value) + "G");
	}
	
	internal static string Comma(long value) {
		return Unit(value, true);//各国対応ver.
	}

	/// <summary>
	/// 数値→単位付き文字列
	/// </summary>
	/// <param name="cs">カンマ区切りにするかどうか</param>
	/// <param name="value">数値</param>
	/// <returns>単位付きにした文字列</returns>
	public static string Unit(long value, bool cs) {
		// Digits of the absolute value are copied right to left, with a comma before every third
		// one. For example, -1234567 becomes "1,234,567", then "-1,234,567".
		bool minus = value < 0;
		string result = JString.ValueOf(JMath.Abs(value));
		if (cs) {
			string org = result;
			result = "";
			for (int i = 0, j = org.Length - 1; j >= 0; --j, ++i) {
				if (i > 0 && (i % 3) == 0) {
					result = ',' + result;
				}
				result = org.CharAt(j) + result;
			}
		}
		if (minus) {
			result = "-" + result;
		}
		return result;
	}

	// ゲーム名、スコア、報酬を送信
	public byte[] CgiRegist(string cm, string r) {
		string url = CgiRegistURL(cm, r);
		return Http.Connect(url, null, true);
	}

	public string CgiRegistURL(string cm, string r) {
		cm = MakeQuery("&cm=", cm);
		r = MakeQuery("&r=", r);
		return Config.URL_REGIST + "&ver=" + ResourceRequest.APP_VERSION + cm + r;
	}

	// スクロールバーの描画
	public void DrawScrollBar(Graphics g, int x, int y, int width, int height, int max, int numView, int pos, int alpha = 255) {
		// At alpha 0 or below nothing is drawn. Below 255, blending is enabled and reset at the
		// end.
		if (alpha <= 0) {
			return;
		}
		if (alpha < 255) {
			g.SetRenderMode(Graphics.RENDER_MODE_ALHA, alpha, 255 - alpha);
		}
		g.SetColor(DEF_SCROLL_BAR_BG_COLOR);
		g.FillRect(x + 1, y + 1, width - 2, height - 2);
		// A knob is drawn only when there are more items than fit in view.
		if (max > 0 && numView > 0 && max > numView) {
			if (numView != max) {
				// c is track pixels per item, scaled by 100. For example, height 102, max 50,
				// numView 10 and pos 40 give c=200, w=22 and d=80. The knob overruns the track by
				// 2, so w becomes 20.
				int c = ((height - 2) * 100) / max;
				int w = c * numView / 100 + 2;
				int d = pos * c / 100;
				int overh = (y + 1 + d + w) - (y + height - 1);
				if (overh > 0) {
					w -= overh;
				}
				w = ClampMin(w, 1);
				g.SetColor(DEF_SCROLL_BAR_KNOB_BORDER_COLOR);
				g.DrawRect2(x+1, y+1 + d, width - 2, w);
				g.SetColor(DEF_SCROLL_BAR_KNOB_BG_COLOR);
				g.FillRect(x +2, y+2 + d, width - 4, w - 2);
			}
		}
		g.SetColor(DEF_SCROLL_BAR_BORDER_COLOR);
		g.DrawRect(x, y, width - 1, height - 1);
		if (alpha < 255) {
			g.SetRenderMode();
		}
	}
	public void DrawHorizontalScrollBar(Graphics g, int x, int y, int width, 
			int height, int max, int numView, int pos, int alpha) {
		if (alpha <= 0) {
			return;
		}
		if (alpha < 255) {
			g.SetRenderMode(Graphics.RENDER_MODE_ALHA, alpha, 255 - alpha);
		}
		g.SetColor(DEF_SCROLL_BAR_BG_COLOR);
		g.FillRect(x + 1, y + 1, width - 2, height - 2);
		if (max > 0 && numView > 0 && max > numView) {
			if (numView != max) {
				// Same knob arithmetic as the vertical bar, applied along the width.
				int c = ((width - 2) * 100) / max;
				int w = c * numView / 100 + 2;
				int d = pos * c / 100;
				int overh = (x + 1 + d + w) - (x + width - 1);
				if (overh > 0) {
					w -= overh;
				}
				g.SetColor(DEF_SCROLL_BAR_KNOB_BORDER_COLOR);
				g.FillRect(x + 1 + d, y+1, w, height - 2);
				g.SetColor(DEF_SCROLL_BAR_KNOB_BG_COLOR);
				g.FillRect(x + 2 + d, y+2, w - 2, height - 4);
			}
		}

		g.SetColor(DEF_SCROLL_BAR_BORDER_COLOR);
		g.DrawRect2(x, y, width, height);
		if (alpha < 255) {
			g.SetRenderMode();
		}
	}
	
	// 端末の画面サイズに基づいた座標を計算(中央寄せ)
	public static int[] SetOffsetPosCenter(Graphics g, int object_w, int object_h) {
		// Uses VIEW_Y as the top of the area and the game height minus VIEW_Y as its height.
		return SetOffsetPosCenter(g, object_w, object_h, GameForm.VIEW_Y, 
				GameView.GetInstance().GetGameHeight() - 
				GameForm.VIEW_Y);
	}
	
	// (offSet_yの指定値まで描画領域を変更)
	public static int[] SetOffsetPosCenter(Graphics g, int object_w, int object_h, int offSet_y) {
		// Only the top moves to offSet_y; the area height stays the game height minus VIEW_Y.
		return SetOffsetPosCenter(g, object_w, object_h, offSet_y, 
				GameView.GetInstance().GetGameHeight() - 
				GameForm.VIEW_Y);
	}
	
	// (offSet_yの指定値まで描画領域を変更)
	public static int[] SetOffsetPosCenter(Graphics g, int object_w, int object_h, int offSet_y, 
			int drawArea_h) {
		// The object is anchored inside a full-width area starting at offSet_y. The Graphics
		// offset is set to that position, which is also returned.
		int[] pos = Lib.GetAnchorPos(object_w, object_h, 
				0, offSet_y, 
				GameView.GetInstance().GetGameWidth(), drawArea_h, 
				Graphics.HCENTER | Graphics.VCENTER);
		Lib.SetOffsetPos(g, pos[0], pos[1]);
		return pos;
	}
	
	// (offSet_yの指定値まで描画領域を変更)
	public static int[] SetOffsetPos(Graphics g, int object_w, int object_h, int offSet_y, 
			int drawArea_h, int anchor) {
		int[] pos = Lib.GetAnchorPos(object_w, object_h, 
				0, offSet_y, 
				GameView.GetInstance().GetGameWidth(), drawArea_h, 
				anchor);
		Lib.SetOffsetPos(g, pos[0], pos[1]);
		return pos;
	}

	// 指マークを描画
	public static void FillRectWithFinger(Graphics g, int x, int y, int width, int height, int color) {
		g.SetColor(color);
		g.FillRect(x, y, width, height);
		// The finger sprite sits 4 pixels left of the right edge and roughly centred vertically.
		GetInstance().resCom_.DrawSeb(g, x + width - 4, y + height/2 - 4, ResourceDownloadManager_Common.SEB_COMMON_FINGER);
	}
	//右寄せパッディング付き数字取得
	public static string GetRightAlingNumString(int num, int columnMax) {
		string space = "";
		// Spaces pad the number to columnMax digits. For example, 42 with columnMax 5 gives "
		// 42". No padding is added when the digits already fill the width, and a minus sign is not
		// counted.
		for (int i = 0; i < columnMax - GetFig(num); i++) {
			space += " ";
		}
		space += num;
		
		return space;
	}
	public static int GetFig(long value) {
		// Counts decimal digits of the absolute value, so 0 gives 1 and 12345 gives 5.
		int ret = 1;
		long tmpVal = JMath.Abs(value);
		while (tmpVal / 10 > 0) {
			tmpVal = tmpVal / 10;
			ret++;
		}
		return ret;
	}
	//指定桁数の数字を戻す
	public static int GetFigNumber(int value, int fig) {
		// fig 1 is the ones digit. For example, 4567 with fig 2 gives 456 % 10 = 6.
		return (value / BririlinMath.Pow(10, fig - 1))% 10;
	}
	public static long GetFigNumber(long value, int fig) {
		return (value / BririlinMath.Pow(10, fig - 1))% 10;
	}

	/// <summary>
	/// リソースの再ダウンロードフラグをOnにして
	/// 再起動を促すメッセージを表示
	/// </summary>
	public void ResourceReDownload() {
		// Book builds are left unchanged.
		if (Config.APPLI_TYPE == ResourceRequest.APP_ANDROID_BOOK) {
			return;
		}
		// The downloaded flag is cleared and the resource version set to 0. SaveSystem runs in
		// finally, so these persist even if wiping the resource store fails; errors from closing
		// the store are ignored.
		sysSave_.ints[SYSSAVEI_FLAGS] = BitUtil.Off(sysSave_.ints[SYSSAVEI_FLAGS], FLAGS_RESOURCE_DOWNLOADED);
		sysSave_.ints[SYSSAVEI_RESOURCE_VERSION] = 0;
		RecordStore file = null;
		try {
			file = RecordStore.OpenRecordStore(RecordStore.FILE_RESOURCE);
			file.RemoveAllRecord();
		} finally {
			if (file != null) {
				try {
					file.CloseRecordStore();
				} catch (Exception) {
				}
			}
			file = null;
			SaveSystem();
		}
	}
	
	/// <summary>
	/// 常用対数(log10(x))
	/// </summary>
	/// <returns>常用対数</returns>
	/// <param name="value">値</param>
	public static float Log10(float value) {
		// 2^15まで平方根操作を行う
		double log10_e = 2.302585092994046;
		int LN_POWER_MAX = 15;
		
		// One square root plus 14 more gives value^(1/32768), which is near 1. ln y is then
		// approximated by 2(y-1)/(y+1) and scaled back by 2^15. Dividing by ln 10 converts the
		// result, so 100 gives about 2.
		double accntVal = java.lang.JMath.Sqrt(value);
		double lnResult = 0;
		for (int i = 0; i < LN_POWER_MAX - 1; i++) {
			accntVal = java.lang.JMath.Sqrt(accntVal);
		}
		lnResult = ((accntVal - 1) * 2 * Pow(2, LN_POWER_MAX)) / (accntVal + 1);
		
		return (float)(lnResult / log10_e);
	}
	
	public static double Pow(int x, int y) {
		// Repeated int multiplication, with a power of 0 or below returning 1. For example, Pow(2,
		// 15) is 32768; results are computed in int before being returned as double.
		if (y <= 0) {
			return 1;
		}
		int s = x;
		for (int i = 0; i < y - 1; i++) {
			x *= s;
		}
		return x;
	}
	
	public bool PopForms(int num) {
		int ct = 0;
		// Forms are popped from the last index downward until num pops are done or no forms
		// remain. The method returns true in every case.
		int lastIndex = formMan_.GetFormsNum() - 1;
		while (formMan_.GetFormsNum() > 0) {
			if (ct >= num) {
				break;
			}
			{
				formMan_.GetForm(lastIndex).Pop();
				lastIndex--;
				ct++;
			}
		}
		return true;
	}

	//重ね描画
	public static void DrawBox3(Graphics g, int x, int y, int width, int height, int[] borderColors, int bgColor) {
		// Each border colour draws a one-pixel ring one step further inside. For example, three
		// colours give rings at offsets 0, 1 and 2, and the fill starts at x+3 with width-6.
		int size = borderColors.Length;
		for (int ii = 0; ii < size; ii++) {
			g.SetColor(borderColors[ii]);
			g.DrawRect2(x + ii, y + ii, width - (ii * 2), height - (ii * 2));
		}
		g.SetColor(bgColor);
		g.FillRect(x + size, y + size, width - (size * 2), height - (size * 2));
	}

	//重ね描画・テキスト付
	public static void DrawTextBox(Graphics g, string str, int textColor, int centerX, int y, int width, int[] borderColors, int bgColor) {
		// The box height is fixed at 19, and the text is centred on centerX, 4 pixels below the
		// top.
		int height = 19;
		DrawBox3(g, centerX - width/2, y, width, height, borderColors, bgColor);
		g.SetColor(textColor);
		g.DrawString(str, centerX, y + 4, Graphics.HCENTER);
	}
}
}
