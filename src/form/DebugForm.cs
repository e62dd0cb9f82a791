/*
 * Provides an in-game debug screen with four views: a scrolling list of cheat and test rows, a
 * character sprite viewer, an image atlas viewer and a speech-bubble catalogue. GetText rebuilds
 * the list rows from live AppData values on each call. Update walks the same row order with a j++
 * counter to find the branch for select_. That branch applies key input to game fields or pushes
 * sub-forms, and Update then moves the cursor and scroll window. Draw renders the current view and
 * registers touch areas tagged with TOUCH_TYPE_SELECT or TOUCH_TYPE_SCROLL, which GetTouchValue
 * and SetTouchValue decode back into select_ and scrollValue_. Update and Draw both locate rows by
 * position, so the GetText row order, the Update branch order and the fixed indices 76 and 77 in
 * Draw must stay in step.
 */
using System;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.ui;
using data;
using game;
using ext.util;
using System.Collections.Generic;
using main;
using cfg;
using surface;
using System.Linq;

namespace form
{
    /// <summary>
    /// Runs as a form on the shared form stack. Any Update branch that returns Push or Pop ends
    /// that frame early, so the cursor movement and the frame counters at the end of Update are
    /// skipped for that frame.
    /// </summary>
    public sealed class DebugForm : MyFormBase
    {
        // 状態
        const int STATE_MAIN = 0;
        /// <summary>
        /// The four view states: MAIN is the row list, CHARA the sprite viewer, ATLAS the atlas
        /// viewer and FUKIDASHI the bubble catalogue. Update and Draw both branch on state_ using
        /// these values.
        /// </summary>
        const int STATE_CHARA = 1;
        const int STATE_ATLAS = 2;
        const int STATE_FUKIDASHI = 3;

        // プラットフォーム
        const int PLATFORM_ANDROID = 0;
        /// <summary>
        /// PLATFORM_ANDROID and PLATFORM_IOS index both PLATFORMS and PLATFORM_NAMES. PLATFORM_END
        /// is the number of platforms and serves as the modulus when the platform row cycles.
        /// </summary>
        const int PLATFORM_IOS = 1;
        const int PLATFORM_END = 2;
        /// <summary>
        /// Maps each platform index to the value written into Config.APPLI_TYPE. Init reverses this
        /// by comparing APPLI_TYPE with the Android entry only, so any value other than 2 starts
        /// the row on iOS.
        /// </summary>
        static readonly int[] PLATFORMS = { 2, 3 };
        static readonly string[] PLATFORM_NAMES = { "Android", "iOS" };

        // 吹き出し関連
        const int FUKIDASHI_PAGE_MAX = 4;

        // キー
        const int KEY_LEFT = 65536;
        /// <summary>
        /// Key masks passed to the canvas CheckKey methods. Most one-shot actions test the decision
        /// key with CheckKeyPulse, while left and right use CheckKeyRepeat so that holding them
        /// keeps stepping a value.
        /// </summary>
        const int KEY_UP = 131072;
        const int KEY_RIGHT = 262144;
        const int KEY_DOWN = 524288;
        const int KEY_DECISION = 1048576;

        // タッチ
        const int TOUCH_TYPE_SELECT = 131072;
        /// <summary>
        /// Touch type tags sit above the low 16 bits, so a row index can be ORed into the same int;
        /// row 5 gives 131072 | 5. GetTouchValue and SetTouchValue mask with 0xFFFF0000 to recover
        /// the bare tag.
        /// </summary>
        const int TOUCH_TYPE_SCROLL = 262144;

        // 状態
        int state_;
        /// <summary>
        /// select_ is the highlighted row in the main list and is matched against the j++ counter
        /// in Update. scrollValue_ is the first visible row; the cursor code keeps it between 0 and
        /// the row count minus 12.
        /// </summary>
        int select_;
        int scrollValue_;
        /// <summary>
        /// frame_ counts every Update that reaches the end of the method. frame2_ advances once per
        /// 10 frames and drives the bobbing of the cursor arrow.
        /// </summary>
        int frame_;
        int frame2_;

        // グループデータへの反映
        int mapIndex_;
        bool soundAuto_;
        /// <summary>
        /// Each index field below is the current choice of one left/right row. It is stepped modulo
        /// the length of its array, so GetText can index with it directly and show the entry's
        /// name.
        /// </summary>
        int dialogIndex_;
        int eventMsgIndex_;
        int talkIndex_;
        int newsIndex_;
        int mapSelectMenuIndex_;
        int mailIndex_;
        int charaIndex_;
        int chipModelIndex_;
        int carModelIndex_;
        int routeIndex_;
        /// <summary>
        /// The amount passed to ProgressAllResearches. It is stepped modulo 999 so it stays within
        /// 0 to 998, and the constructor sets it to 1.
        /// </summary>
        int researchProgressTime_;
        /// <summary>
        /// bgmIndex_ and seIndex_ each index two arrays at once: the SOUND_FILENAMES name list
        /// shown in the row, and the AppData.BGM or AppData.SE id array used for playback.
        /// </summary>
        int bgmIndex_;
        int seIndex_;

        // キャラ確認
        int sebFrame_;
        /// <summary>
        /// sebFrame_ is the animation frame of the sprite viewer and is reset to 0 whenever
        /// characterIndex_ changes, so a newly chosen character starts from its first frame.
        /// characterIndex_ is separate from charaIndex_, which belongs to the discovery row.
        /// </summary>
        int characterIndex_;

        // ランキング
        int rankingIndex_;

        // イベント
        int eventIndex_;

        // アトラス
        int atlasIndex_;

        // プラットフォーム
        int platform_;

        // 吹き出し
        int fukidashiPage_;

        // ポップアップ
        int mailPopupIndex_;

        // チュートリアル
        int tutorialIndex_;

        /**
         * コンストラクタ.
         */
        public DebugForm()
            : base(10)
        {
            // Starting at 1 means the research row's first decision press advances by a non-zero
            // amount.
            researchProgressTime_ = 1;
        }

        /**
         * テキストを取得する.
         */
        string[][][] GetText()
        {
            // Builds the rows afresh on each call from the current field and AppData values, so
            // every index used here, such as mapIndex_ or charaIndex_, must already be in range.
            // The outer array holds only the main view, so texts[state_] is valid only while
            // state_ is STATE_MAIN. Each row pairs a label with a value column, and rows showing
            // an arrow pair take left and right input in Update. Entries of characters_,
            // carModels_ and routeData_ are dereferenced directly, while a null chip model is
            // shown as "null".
            string[][][] texts = new string[][][] {
                new string[][] { // 0:メイン
                    new string[] { "吹き出し", "" },
                    new string[] { "プラットフォーム", "← " + PLATFORM_NAMES[platform_] + " →" },
                    new string[] { "Lv最大 チップ", "" },
                    new string[] { "Lv最大 キャラ", "" },
                    new string[] { "Lv最大 人口(ﾏｯﾌﾟﾚﾍﾞﾙ)", "" },
                    new string[] { "Lv最大 研究員", "" },
                    new string[] { "全発見 キャラ", "" },
                    new string[] { "全発見 研究員", "" },
                    new string[] { "全発見 チップ", "" },
                    new string[] { "全発見 車両", "" },
                    new string[] { "全発見 アイテム", "" },
                    new string[] { "全発見 研究", "" },
                    new string[] { "全発見 マップ", "" },
                    new string[] { "お金", "← " + MyFormBase.Comma(apdat_.GetMoney()) + " →" },
                    new string[] { "コイン", "← " + apdat_.sysSave_.ints[AppData.COIN] + " →" },
                    new string[] { "ポイント", "← " + apdat_.GetPoint() + " →" },
                    new string[] { "人口", "← " + apdat_.save_.ints[AppData.SAVEI_POP] + " →" },
                    new string[] { "ﾀｳﾝﾚﾍﾞﾙ", "← " + apdat_.save_.ints[AppData.TOWN_LEVEL] + " →" },
                    new string[] { "年", "← " + (apdat_.GetYear() + 1) + " →" },
                    new string[] { "月", "← " + (apdat_.save_.ints[AppData.SAVEI_MONTH] + 1) + " →" },
                    new string[] { "全メニュー解放", "" },
                    new string[] { "マップ選択", "" },
                    new string[] { "全未発見 特別キャラ", "" },
                    new string[] { "タウンレベルアップ", "" },
                    new string[] { "ｲﾍﾞﾝﾄ実行回数ﾘｾｯﾄ","" },
                    new string[] { "フレームスキップ", "← " + (apdat_.frmGame_.skipFrame_ ? "○" : "×") + " →" },
                    new string[] { "ｲﾍﾞﾝﾄ", "← " + eventIndex_ + " / " + (apdat_.eventData_.Length - 1) + " →" },
                    new string[] { "ミッション条件値 1", "← " + (MissionManager.targetValueToOne_ ? "○" : "×") + " →" },
                    new string[] { "季節ｲﾍﾞﾝﾄ全て発見", "" },
                    new string[] { "季節ｲﾍﾞﾝﾄ人数最大", "← " + (apdat_.game_.seasonEventNumMax_ ? "○" : "×") + " →" },
                    new string[] { "季節ｲﾍﾞﾝﾄで特別ｷｬﾗ", "← " + (apdat_.game_.seasonEventSpecialChara_ ? "○" : "×") + " →" },
                    new string[] { "季節イベント", "" },
                    new string[] { "人全削除", "" },
                    new string[] { "ポップアップ追加", "" },
                    new string[] { "セーブ後ロード", "← " + (apdat_.loadAfterSave_ ? "○" : "×") + " →" },
                    new string[] { "ランクインボーナス", "← " + rankingIndex_ + " →" },
                    new string[] { "ラッシュアワー", apdat_.game_.rush_ ? "○" : "×" },
                    new string[] { "キャライベント実行", "" },
                    new string[] { "消費コスト表示", apdat_.showHpCost_ ? "○" : "×" },
                    new string[] { "メニュー解放", "" },
                    new string[] { "賃料回収", "" },
                    new string[] { "利用料回収", "" },
                    new string[] { "ﾎﾟｲﾝﾄ回収", "" },
                    new string[] { "出入口レベルアップ", "" },
                    new string[] { "遠景レベルアップ", "" },
                    new string[] { "BGMテスト", "← " + AppData.SOUND_FILENAMES[0][bgmIndex_] + " →" },
                    new string[] { "SEテスト", "← " + AppData.SOUND_FILENAMES[1][seIndex_] + " →" },
                    new string[] { "キャラ確認", "決定で移動" },
                    new string[] { "ﾏｯﾌﾟ変更", "← " + apdat_.mapList_[mapIndex_].id_ + ":" + apdat_.mapList_[mapIndex_].name_ + " →" },
                    new string[] { "ﾀﾞｲｱﾛｸﾞ", "← " + dialogIndex_ + " / " + (8 - 1) + " →" },
                    new string[] { "ｲﾍﾞﾝﾄﾒｯｾｰｼﾞ", "← " + eventMsgIndex_ + " / " + (apdat_.eventMsgs_.Length - 1) + " →" },
                    new string[] { "会話", "← " + talkIndex_ + " / " + (apdat_.talks_.Length - 1) + " →" },
                    new string[] { "ﾆｭｰｽ", "← " + newsIndex_ + " / " + (apdat_.news_.Length - 1) + " →" },
                    new string[] { "遊び方", "" },
                    new string[] { "ﾏｯﾌﾟ選択ﾒﾆｭｰ", "← " + mapSelectMenuIndex_ + " / " + (3 - 1) + " →" },
                    new string[] { "車両の編成選択", "" },
                    new string[] { "車両の編成", "" },
                    new string[] { "メール受信", "← " + mailIndex_ + " / " + (apdat_.mailData_.Length - 1) + " →" },
                    new string[] { "研究員ﾚﾍﾞﾙｱｯﾌﾟ", "" },
                    new string[] { "月間報告", "" },
                    new string[] { "街のﾚﾍﾞﾙｱｯﾌﾟ", "" },
                    new string[] { "時間帯色", apdat_.timezoneColorEnable_ ? "○" : "×" },
                    new string[] { "年間報告", "" },
                    new string[] { "全国ランキング", "" },
                    new string[] { "ﾗﾝｷﾝｸﾞﾎﾞｰﾅｽﾀﾞｲｱﾛｸﾞ", "" },
                    new string[] { "人発見", "← " + apdat_.characters_[charaIndex_].name_ + " " + charaIndex_ + " / " + (apdat_.characters_.Length - 1) + " →" },
                    new string[] { "施設発見", "← " + (apdat_.chipModels_[chipModelIndex_] == null ? "null" : apdat_.chipModels_[chipModelIndex_].name_) + " " + chipModelIndex_ + " / " + (apdat_.chipModels_.Length - 1) + " →" },
                    new string[] { "電車発見", "← " + apdat_.carModels_[carModelIndex_].name_ + " " + carModelIndex_ + " / " + (apdat_.carModels_.Length - 1) + " →" },
                    new string[] { "路線発見", "← " + apdat_.routeData_[routeIndex_].name_ + " " + routeIndex_ + " / " + (apdat_.routeData_.Length - 1) + " →" },
                    new string[] { "研究時間進める", "← " + researchProgressTime_ + "時間 →" },
                    new string[] { "AdMob", kairo.common.cfg.Config.ADMOB_ENABLE ? "○" : "×" },
                    new string[] { "デバッグ表示", cfg.MyConfig.DEBUG_GAME_FORM ? "○" : "×" },
                    new string[] { "人捕捉", "← " + (apdat_.frmGame_.catchHumanEnable_ ? "○" : "×") + " →" },
                    new string[] { "ｲﾒｰｼﾞｱﾄﾗｽ", "" },
                    new string[] { "深度倍率", "← " + apdat_.depthRate_ + "% →" },
                    new string[] { "全メール受信", "" },
                    new string[] { "ﾒｰﾙﾎﾟｯﾌﾟｱｯﾌﾟ", "← " + mailPopupIndex_ + " / " + (apdat_.mailData_.Length - 1) + " →" },
                    new string[] { "チュートリアル", "← " + tutorialIndex_ + " / " + (apdat_.tutorialData_.Length - 1) + " →" },
                    new string[] { "周辺開発完了ﾒｰﾙ受信", "" },
                },
            };

            // Update calls this for its row count and Draw for the text, so the whole table is
            // rebuilt on both passes while the main view is open.
            return texts;
        }

        /**
         * 初期化.
         */
        public override bool Init()
        {
            base.Init();

            state_ = STATE_MAIN;

            // Sets the platform row to whichever entry matches the running APPLI_TYPE. Any value
            // not equal to the Android entry is treated as iOS.
            platform_ = PLATFORMS[PLATFORM_ANDROID] == Config.APPLI_TYPE ? PLATFORM_ANDROID : PLATFORM_IOS;

            // Registers the soft labels for this form. Slot 3 is the one every view polls with
            // IsPushSoftLabel(3) to go back to the list or to close the form.
            SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);

            return true;

        }

        /**
         * 更新処理.
         */
        public override bool Update()
        {
            base.Update();


            // Main view. Exactly one branch below runs per frame, chosen by comparing select_ with
            // j as it counts up. The n-th branch handles the n-th GetText row, so inserting a row
            // means inserting its branch at the same position.
            if(state_ == STATE_MAIN)
            {
                // After the branch chain, j is reused to hold the row count for the cursor code.
                int j = 0;
                
                if(select_ == j++)
                {
                    // Row 0 enters the bubble catalogue through ChangeState, which also resets
                    // select_ to 0.
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        ChangeState(STATE_FUKIDASHI);
                    }
                }

                else if(select_ == j++)
                {
                    // Cycles between the two platforms in either direction: (1 + 1) % 2 = 0 and (0
                    // - 1 + 2) % 2 = 1.
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        platform_ = ((platform_ + 1) % PLATFORM_END);
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        platform_ = (platform_ - 1 + PLATFORM_END) % PLATFORM_END;
                    }
                    // Runs on every frame this row is selected, even without input. Just resting
                    // the cursor here writes the shown platform into APPLI_TYPE.
                    Config.APPLI_TYPE = PLATFORMS[platform_];
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Raises every non-null chip model to its own levelMax_.
                        foreach(ChipModel chip in apdat_.chipModels_)
                        {
                            if(chip == null)
                            {
                                continue;
                            }
                            chip.level_ = chip.levelMax_;
                        }
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        foreach(Character chara in apdat_.characters_)
                        {
                            // Characters with type_ 2 are skipped here and handled by the next row
                            // instead. That row uses each character's skill cap, while all other
                            // characters get the flat level 99.
                            if(chara.type_ == 2)
                            {
                                continue;
                            }

                            chara.level_ = 99;
                        }
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Takes the last popEventData_ entry and reads its population_ value for
                        // the current map id into the population slot. At the same time the town
                        // level is set to 99.
                        int pm_size = apdat_.popEventData_.Length;
                        PopEventData pm = apdat_.popEventData_[pm_size - 1];
                        int mapId = apdat_.map_.GetMapData().id_;
                        apdat_.save_.ints[AppData.SAVEI_POP] = pm.population_[mapId];
                        apdat_.save_.ints[AppData.TOWN_LEVEL] = 99;
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        foreach(Character chara in apdat_.characters_)
                        {
                            if(chara.type_ != 2)
                            {
                                continue;
                            }

                            // Only type_ 2 characters that have a skill are leveled, each to that
                            // skill's levelMax_. Those whose GetSkill returns null keep their
                            // level.
                            SkillData skill = chara.GetSkill();
                            if(skill != null)
                            {
                                chara.level_ = skill.levelMax_;
                            }
                        }
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        foreach(Character chara in apdat_.characters_)
                        {
                            if(chara == null)
                            {
                                continue;
                            }

                            // Sets state_ to 1 on every non-null character. The special-character
                            // row further down sets state_ back to 0 on generation 3 entries only.
                            chara.state_ = 1;
                        }
                    }
                }
                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        foreach(Character chara in apdat_.characters_)
                        {
                            // FindResearcher is called only on characters whose researcherCharaId_
                            // is not -1.
                            if(chara.researcherCharaId_ == -1)
                            {
                                continue;
                            }
                            chara.FindResearcher();
                        }
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        foreach(ChipModel chipModel in apdat_.chipModels_)
                        {
                            if(chipModel == null)
                            {
                                continue;
                            }

                            // Adds 99 to each non-null chip model's build stock, then switches it
                            // to state 1.
                            chipModel.AddBuildStock(99);
                            chipModel.ChangeState(1);
                        }
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        foreach(CarModel carModel in apdat_.carModels_)
                        {
                            if(carModel == null)
                            {
                                continue;
                            }

                            // Sets each non-null car model to state 1 and adds 99 to its stock.
                            carModel.state_ = 1;
                            carModel.AddStock(99);
                        }
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        foreach(ItemData itemData in apdat_.itemData_)
                        {
                            // Every item gets 99 added to its stock; entries are used without a
                            // null check.
                            itemData.AddStock(99);
                        }
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        foreach(ResearchData researchData in apdat_.researchData_)
                        {
                            // Moves every research entry to state 1.
                            researchData.ChangeState(1);
                        }
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        foreach(MapData mapData in apdat_.mapList_)
                        {
                            // Moves every map in mapList_ to state 1.
                            mapData.ChangeState(1);
                        }
                    }
                }

                else if(select_ == j++)
                {
                    // Steps money by 10000 per repeat through AddMoney and SubMoney rather than
                    // writing the save slot, so any rules inside those methods apply. Both calls
                    // pass false as the second argument.
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        apdat_.AddMoney(10000, false);
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        apdat_.SubMoney(10000L, false);
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        // Coins wrap within 0 to 9998. From 9995, right gives (9995 + 10) % 9999 =
                        // 6; from 5, left gives (5 - 10 + 9999) % 9999 = 9994.
                        apdat_.sysSave_.ints[AppData.COIN] =
                            (apdat_.sysSave_.ints[AppData.COIN] + 10) % 9999;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        apdat_.sysSave_.ints[AppData.COIN] =
                            (apdat_.sysSave_.ints[AppData.COIN] - 10 + 9999) % 9999;
                    }
                }
                
                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        // Points go through AddPoint and SubPoint in steps of 10, unlike coins,
                        // which are written to the save array directly.
                        apdat_.AddPoint(10, false);
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        apdat_.SubPoint(10);
                    }
                }
                
                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        // Right adds 1000 with no upper bound. Left subtracts 1000, but ClampMin
                        // floors the result at 0, so 400 becomes 0 instead of -600.
                        apdat_.save_.ints[AppData.SAVEI_POP] += 1000;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        apdat_.save_.ints[AppData.SAVEI_POP] = AppData.ClampMin(
                            apdat_.save_.ints[AppData.SAVEI_POP] - 1000, 0);
                    }
                }
                
                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        // Right adds 1 with no upper bound. Left is floored at 1 by ClampMin, so
                        // from level 1 it stays at 1.
                        apdat_.save_.ints[AppData.TOWN_LEVEL] += 1;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        apdat_.save_.ints[AppData.TOWN_LEVEL] = AppData.ClampMin(
                            apdat_.save_.ints[AppData.TOWN_LEVEL] - 1, 1);
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        // The year changes through AddYear and SubYear; the row shows GetYear plus
                        // one.
                        apdat_.AddYear(1);
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        apdat_.SubYear(1);
                    }
                }

                else if(select_ == j++)
                {
                    // update records whether the month actually moved, so the season recalculation
                    // below runs only on a real change.
                    bool update = false;
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        // The month is stored as 0 to 11 and shown plus one. Stepping wraps, so 11
                        // plus one gives 0 and 0 minus one gives 11.
                        apdat_.save_.ints[AppData.SAVEI_MONTH] = (apdat_.save_.ints[AppData.SAVEI_MONTH] + 1) % 12;
                        update = true;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        apdat_.save_.ints[AppData.SAVEI_MONTH] = (apdat_.save_.ints[AppData.SAVEI_MONTH] - 1 + 12) % 12;
                        update = true;
                    }
                    if(update)
                    {
                        // GetSeason receives the 1-based month; a stored 3 passes 4. The returned
                        // value is written into save slot 9, and the same value is handed to
                        // ChangeMapChipResource.
                        int start = apdat_.save_.ints[AppData.SAVEI_MONTH] + 1;
                        apdat_.save_.ints[9] = apdat_.GetSeason(start);
                        apdat_.ChangeMapChipResource(apdat_.save_.ints[9]);
                    }
                }
                
                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Opens menus 0 through 25, 26 in all, each with the flag true.
                        for(int menu = 0 ; menu < 26 ; menu ++)
                        {
                            apdat_.OpenMenu(menu, true);
                        }
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Pop runs before Push, so the map select form is pushed only after this
                        // form has been popped.
                        Pop();
                        return Push(SubForm.CreateMapSelect(true, false));
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        foreach(Character chara in apdat_.characters_)
                        {
                            // Resets state_ to 0 on generation 3 characters only, skipping null
                            // entries and every other generation.
                            if(chara == null || chara.generation_ != 3)
                            {
                                continue;
                            }

                            chara.state_ = 0;
                        }
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // The form pops itself before LevelTownUp runs. Nothing is returned here,
                        // so Update carries on into the cursor code for the rest of this frame.
                        Pop();
                        apdat_.LevelTownUp();
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        foreach(EventData eventData in apdat_.eventData_)
                        {
                            if(eventData != null)
                            {
                                // Clears execNum_ on every non-null event entry.
                                eventData.execNum_ = 0;
                            }
                        }
                    }
                }
                
                else if(select_ == j++)
                {
                    // Decision, right or left each flip the flag, so any of the three keys toggles
                    // frame skipping.
                    if(canvas_.CheckKeyPulse(KEY_DECISION)
                       || canvas_.CheckKeyRepeat(KEY_RIGHT)
                       || canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        apdat_.frmGame_.skipFrame_ = !apdat_.frmGame_.skipFrame_;
                    }
                }
                
                else if(select_ == j++)
                {
                    // Steps to the next or previous non-null event, wrapping at both ends. The
                    // inner loops stop only on a non-null entry, so they rely on eventData_
                    // holding at least one.
                    int len = apdat_.eventData_.Length;

                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        eventIndex_ = (eventIndex_ + 1) % len;
                        while(apdat_.eventData_[eventIndex_] == null)
                        {
                            eventIndex_ = (eventIndex_ + 1) % len;
                        }
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        eventIndex_ = (eventIndex_ - 1 + len) % len;
                        while(apdat_.eventData_[eventIndex_] == null)
                        {
                            eventIndex_ = (eventIndex_ - 1 + len) % len;
                        }
                    }
                    else if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Runs the chosen event with null parameters, an empty string and -1, the
                        // argument shape shared by the other ExecEvent calls here.
                        apdat_.ExecEvent(eventIndex_, null, "", -1);
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION)
                       || canvas_.CheckKeyRepeat(KEY_RIGHT)
                       || canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        // A static flag on MissionManager; it is read back by GetText for the
                        // row's ○/× display.
                        MissionManager.targetValueToOne_ = !MissionManager.targetValueToOne_;
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        foreach(SeasonEventData seasonEventData in apdat_.seasonEventData_)
                        {
                            // Moves every season event to state 1; entries are used without a null
                            // check.
                            seasonEventData.ChangeState(1);
                        }
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION)
                       || canvas_.CheckKeyRepeat(KEY_RIGHT)
                       || canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        apdat_.game_.seasonEventNumMax_ = !apdat_.game_.seasonEventNumMax_;
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION)
                       || canvas_.CheckKeyRepeat(KEY_RIGHT)
                       || canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        apdat_.game_.seasonEventSpecialChara_ = !apdat_.game_.seasonEventSpecialChara_;
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Pushes the season event selection form on top of this one. Nothing is
                        // popped, so the debug form stays beneath it.
                        return Push(new SubForm(SubForm.TYPE_SEASON_EVENT_SELECT));
                    }
                }
                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Removes every human from the current map's allHumans_ list.
                        apdat_.map_.allHumans_.RemoveAllElements();
                    }
                }
                
                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Adds an Assist popup with a fixed one-character message, just to show
                        // how the popup appears.
                        PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 0, "あ", false, "");
                    }
                }
                
                else if(select_ == j++)
                {
                    // Left and right do the same thing here: either key flips loadAfterSave_ once
                    // per repeat.
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        apdat_.loadAfterSave_ = !apdat_.loadAfterSave_;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        apdat_.loadAfterSave_ = !apdat_.loadAfterSave_;
                    }
                }
                
                else if(select_ == j++)
                {
                    // rankingIndex_ wraps over rankingData_. On decision the bonus form gets 100
                    // minus the index as its first argument, so index 0 passes 100 and index 3
                    // passes 97, together with the matching ranking entry.
                    int len = apdat_.rankingData_.Length;

                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        rankingIndex_ = (rankingIndex_ + 1) % len;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        rankingIndex_ = (rankingIndex_ - 1 + len) % len;
                    }

                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        return Push(SubForm.CreateRankingBonus(100 - rankingIndex_, apdat_.rankingData_[rankingIndex_]));
                    }
                }
                
                else if(select_ == j++)
                {
                    // Only left and right toggle rush_ here; the decision key does nothing on this
                    // row.
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT)
                       || canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        apdat_.game_.rush_ = !apdat_.game_.rush_;
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Runs every level listed in CharaEventData.EVENT_LEVELS with the same
                        // arguments 0 and 11, then pops this form.
                        foreach(int eventLevel in CharaEventData.EVENT_LEVELS)
                        {
                            CharaEventData.ExecEvent(eventLevel, 0, 11);
                        }
                        return Pop();
                    }
                }


                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION)
                       || canvas_.CheckKeyRepeat(KEY_RIGHT)
                       || canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        // Any of decision, right or left flips showHpCost_.
                        apdat_.showHpCost_ = !apdat_.showHpCost_;
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Runs event 7 with no parameters, then pops this form.
                        apdat_.ExecEvent(7, null, "", -1);
                        return Pop();
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Collects rent once and pops this form.
                        apdat_.CollectRent();
                        return Pop();
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // CollectReward takes 1 on this row and 2 on the next; both rows then pop
                        // this form.
                        apdat_.CollectReward(1, false);
                        return Pop();
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        apdat_.CollectReward(2, false);
                        return Pop();
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Levels the entrance of maps_[0], not of apdat_.map_, which is the map
                        // the background row below uses.
                        Map map = apdat_.maps_[0];
                        map.LevelEntranceUp();
                        return Pop();
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        apdat_.map_.LevelBackgroundUp();
                        return Pop();
                    }
                }

                else if(select_ == j++)
                {
                    // The displayed name comes from SOUND_FILENAMES[0] and the played id from
                    // AppData.BGM at the same index, so the two arrays must keep the same order.
                    // Decision stops all sound effects before starting the chosen BGM.
                    int len = AppData.SOUND_FILENAMES[0].Length;

                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        bgmIndex_ = (bgmIndex_ + 1) % len;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        bgmIndex_ = (bgmIndex_ - 1 + len) % len;
                    }
                    else if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        apdat_.StopAllSe();
                        apdat_.PlayBgm(AppData.BGM[bgmIndex_]);
                    }
                }

                else if(select_ == j++)
                {
                    int len = AppData.SOUND_FILENAMES[1].Length;

                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        seIndex_ = (seIndex_ + 1) % len;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        seIndex_ = (seIndex_ - 1 + len) % len;
                    }
                    else if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Stops the BGM at the BGM row's current index and all sound effects
                        // first, then plays the chosen effect on its own.
                        apdat_.StopBgm(AppData.BGM[bgmIndex_]);
                        apdat_.StopAllSe();
                        apdat_.PlaySe(AppData.SE[seIndex_]);
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Switches to the sprite viewer by assigning state_ directly, so select_
                        // keeps its value. Leaving that view later goes through ChangeState, which
                        // resets select_ to 0.
                        state_ = STATE_CHARA;
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        mapIndex_ = (mapIndex_ + 1) % apdat_.mapList_.Length;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        mapIndex_ = (mapIndex_ - 1 + apdat_.mapList_.Length) % apdat_.mapList_.Length;
                    }
                    else if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Starts a new game on the chosen map. If NewGame fails, an error message
                        // form is pushed and the debug form stays. On success the game form is
                        // re-initialised and the debug form popped.
                        if(!apdat_.NewGame(mapIndex_, false))
                        {
                            return Push("ゲームの開始に失敗しました");
                        }
                        apdat_.frmGame_.Init();
                        return Pop();
                    }
                }
                
                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        // Eight dialog types, 0 to 7, which matches the (8 - 1) shown in the row.
                        dialogIndex_ = (dialogIndex_ + 1) % 8;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        dialogIndex_ = (dialogIndex_ - 1 + 8) % 8;
                    }
                    else if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        return Push(SubForm.MakeDialog(dialogIndex_, "ダイアログメッセージ", "了解", 0, "メッセージ", null));
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        eventMsgIndex_ = (eventMsgIndex_ + 1) % apdat_.eventMsgs_.Length;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        eventMsgIndex_ = (eventMsgIndex_ - 1 + apdat_.eventMsgs_.Length) % apdat_.eventMsgs_.Length;
                    }
                    else if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Most messages open with a null item name and null parameters. Messages
                        // 4, 6, 14 and 16 get fixed sample parameters, and messages 14 and 16 also
                        // get an item name.
                        string itemName = null;
                        int[] param = null;
                        if(eventMsgIndex_ == 4)
                        {
                            int categoryType = 0;
                            int categoryStep = 1;
                            param = new int[] { categoryType, categoryStep };
                        }
                        else if(eventMsgIndex_ == 6)
                        {
                            // For message 6, chip model 126 is given level 2 before the form
                            // opens. This writes to live game data, not only to the preview.
                            int newChipModalId = 126;
                            param = new int[] { newChipModalId };
                            apdat_.chipModels_[newChipModalId].level_ = 2;
                        }
                        else if(eventMsgIndex_ == 14)
                        {
                            int charaId = 109;
                            param = new int[] { charaId };
                            // Message 14 takes character 109's id as its parameter and that
                            // character's name as the item name.
                            itemName = apdat_.characters_[charaId].name_;
                        }
                        else if(eventMsgIndex_ == 16)
                        {
                            param = new int[] { 1 };
                            // The item name joins a label and the number 1 with a tab, the same
                            // tab-separated style the ranking dialogs below use for multiple
                            // values.
                            itemName = "フリーター" + "\t" + 1;
                        }
                        return Push(SubForm.MakeEvent(eventMsgIndex_, itemName, param, false));
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        // Talk and news rows wrap over their arrays and push the matching form
                        // with null extras.
                        talkIndex_ = (talkIndex_ + 1) % apdat_.talks_.Length;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        talkIndex_ = (talkIndex_ - 1 + apdat_.talks_.Length) % apdat_.talks_.Length;
                    }
                    else if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        return Push(SubForm.MakeTalkForm(talkIndex_, null));
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        newsIndex_ = (newsIndex_ + 1) % apdat_.news_.Length;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        newsIndex_ = (newsIndex_ - 1 + apdat_.news_.Length) % apdat_.news_.Length;
                    }
                    else if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        return Push(SubForm.MakeNews(newsIndex_, null, null));
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Opens SubForm type 5 with no further setup; the bare type numbers here
                        // and below come from SubForm.
                        return Push(new SubForm(5));
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        mapSelectMenuIndex_ = (mapSelectMenuIndex_ + 1) % 3;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        mapSelectMenuIndex_ = (mapSelectMenuIndex_ - 1 + 3) % 3;
                    }
                    else if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Each of the three menu types opens with its own fixed int array: {0} for
                        // type 0, {2, 1} for type 1 and {3, 1} for type 2.
                        if(mapSelectMenuIndex_ == 0)
                        {
                            return Push(SubForm.CreateMapSelectMenu(mapSelectMenuIndex_, new int[1], true, false));
                        }
                        else if(mapSelectMenuIndex_ == 1)
                        {
                            return Push(SubForm.CreateMapSelectMenu(mapSelectMenuIndex_, new int[] { 2, 1 }, true, false));
                        }
                        else if(mapSelectMenuIndex_ == 2)
                        {
                            return Push(SubForm.CreateMapSelectMenu(mapSelectMenuIndex_, new int[] { 3, 1 }, true, false));
                        }
                    }
                }
                
                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        return Push(new SubForm(23));
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Opens the train set form with argument 0.
                        return Push(SubForm.CreateTrainSet(0));
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        mailIndex_ = (mailIndex_ + 1) % apdat_.mailData_.Length;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        mailIndex_ = (mailIndex_ - 1 + apdat_.mailData_.Length) % apdat_.mailData_.Length;
                    }
                    else if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Shows the chosen mail as a Mail popup built from its chara_ and popup_
                        // fields plus the mail record itself, then pops this form.
                        MailData mail = apdat_.mailData_[mailIndex_];
                        PopupSystem.GetInstance().CreatePopup(
                            Popup.Type.Mail, mail.chara_, mail.popup_, false, "", mail
                        );
                        return Pop();
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Opens the level-up form with a newly built Researcher(4) rather than one
                        // taken from the save.
                        return Push(SubForm.CreateResearcherLevelUp(new Researcher(4)));
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Starts the monthly report from the game form with argument 0, then pops
                        // this form so the report is not covered.
                        apdat_.frmGame_.StartMonthlyReport(0);
                        return Pop();
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Opens the map level-up form with all three arguments 0.
                        return Push(SubForm.CreateMapLevelUp(0, 0, 0));
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Only the decision key toggles the time-zone colour.
                        apdat_.timezoneColorEnable_ = !apdat_.timezoneColorEnable_;
                    }
                }
                
                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Opens the yearly report with seven identical values of 9999999.
                        return Push(SubForm.CreateYearlyReport(new int[] { 9999999, 9999999, 9999999, 9999999, 9999999, 9999999, 9999999 }));
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        return Push(new SubForm(44));
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        // Pushes three bonus dialogs one after another and returns true without
                        // popping this form. The last argument of each carries the text for its
                        // <0> and <1> markers, tab-separated when there are two, as in the third
                        // dialog's "2" and Comma(100000).
                        Push(SubForm.MakeDialog(6, "年間ﾗﾝｷﾝｸﾞ上位ﾎﾞｰﾅｽ\tｱｲﾃﾑ「<0>」ゲット!", "了解", 0, "確認", "エヌゲージ"));
                        Push(SubForm.MakeDialog(6, "年間ﾗﾝｷﾝｸﾞ新記録ﾎﾞｰﾅｽ\t人口が<0>人増えた!", "了解", 0, "確認", "100"));
                        Push(SubForm.MakeDialog(6, "助成金(残り<0>年)\t<1>円手に入れた!", "了解", 0, "確認", "2" + "\t" + Comma(100000 * 1)));
                        return true;
                    }
                }
                
                else if(select_ == j++)
                {
                    // Cycles over every character slot. On decision it runs ExecEvent 1 with {27,
                    // index}; the chip, car and route rows below do the same through ExecuteScript
                    // with leading codes 29, 28 and 18.
                    int len = apdat_.characters_.Length;

                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        charaIndex_ = (charaIndex_ + 1) % len;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        charaIndex_ = (charaIndex_ - 1 + len) % len;
                    }
                    else if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        apdat_.ExecEvent(1, new int[] { 27, charaIndex_ }, "", -1);
                    }
                }
                
                else if(select_ == j++)
                {
                    int len = apdat_.chipModels_.Length;

                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        chipModelIndex_ = (chipModelIndex_ + 1) % len;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        chipModelIndex_ = (chipModelIndex_ - 1 + len) % len;
                    }
                    else if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        apdat_.ExecuteScript(new int[] { 29, chipModelIndex_ }, "", -1);
                    }
                }
                
                else if(select_ == j++)
                {
                    int len = apdat_.carModels_.Length;

                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        carModelIndex_ = (carModelIndex_ + 1) % len;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        carModelIndex_ = (carModelIndex_ - 1 + len) % len;
                    }
                    else if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        apdat_.ExecuteScript(new int[] { 28, carModelIndex_ }, "", -1);
                    }
                }
                
                else if(select_ == j++)
                {
                    int len = apdat_.routeData_.Length;

                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        routeIndex_ = (routeIndex_ + 1) % len;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        routeIndex_ = (routeIndex_ - 1 + len) % len;
                    }
                    else if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        apdat_.ExecuteScript(new int[] { 18, routeIndex_ }, "", -1);
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        // Wraps at 999, so 998 plus one gives 0. Decision is a separate if here,
                        // so it is checked even on a frame that also stepped the value.
                        researchProgressTime_ = (researchProgressTime_ + 1) % 999;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        researchProgressTime_ = (researchProgressTime_ - 1 + 999) % 999;
                    }
                    if(canvas_.CheckKeyPulse(KEY_DECISION))
                    {
                        ResearchManager.GetInstance().ProgressAllResearches(researchProgressTime_);
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT)
                       || canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        // Only left and right flip the AdMob flag in Config.
                        Config.ADMOB_ENABLE = !Config.ADMOB_ENABLE;
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION)
                       || canvas_.CheckKeyRepeat(KEY_RIGHT)
                       || canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        // The map's view range is recomputed right after the flag flips, so it
                        // follows the new DEBUG_GAME_FORM value at once.
                        MyConfig.DEBUG_GAME_FORM = !MyConfig.DEBUG_GAME_FORM;
                        apdat_.map_.UpdateViewRange();
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyPulse(KEY_DECISION)
                       || canvas_.CheckKeyRepeat(KEY_RIGHT)
                       || canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        apdat_.frmGame_.catchHumanEnable_ = !apdat_.frmGame_.catchHumanEnable_;
                    }
                }

                else if(select_ == j++)
                {
                    // Enters the atlas viewer by assigning state_ directly, so select_ is kept
                    // when the viewer returns.
                    if(canvas_.CheckKeyRepeat(KEY_DECISION))
                    {
                        state_ = STATE_ATLAS;
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        // Steps by 10 within 0 to 9990. From 0, left gives (0 - 10 + 10000) %
                        // 10000 = 9990.
                        apdat_.depthRate_ = (apdat_.depthRate_ + 10) % 10000;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        apdat_.depthRate_ = (apdat_.depthRate_ - 10 + 10000) % 10000;
                    }
                }

                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyRepeat(KEY_DECISION))
                    {
                        // Adds every mail through MailManager. A chara_ of -1 is replaced with
                        // character 117, and refId is 0 for type_ 1 mails and -1 for all others.
                        // Every mail gets the same fixed text as its last argument.
                        foreach(MailData md in apdat_.mailData_)
                        {
                            int charaId = md.chara_;
                            if(charaId == -1)
                            {
                                charaId = 117;
                            }
                            int refId = -1;
                            if(md.type_ == 1)
                            {
                                refId = 0;
                            }
                            MailManager.AddMail(md.id_, charaId, refId, "WWWWWWWWWW");
                        }
                        return Pop();
                    }
                }

                else if(select_ == j++)
                {
                    // Only moves mailPopupIndex_. The preview is drawn by Draw whenever select_ is
                    // 76, which is this row's position.
                    int len = apdat_.mailData_.Length;

                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        mailPopupIndex_ = (mailPopupIndex_ + 1) % len;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        mailPopupIndex_ = (mailPopupIndex_ - 1 + len) % len;
                    }
                }
                
                else if(select_ == j++)
                {
                    // Only moves tutorialIndex_. The tutorial is drawn by Draw whenever select_ is
                    // 77, this row's position.
                    int len = apdat_.tutorialData_.Length;

                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        tutorialIndex_ = (tutorialIndex_ + 1) % len;
                    }
                    else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        tutorialIndex_ = (tutorialIndex_ - 1 + len) % len;
                    }
                }
                
                else if(select_ == j++)
                {
                    if(canvas_.CheckKeyRepeat(KEY_DECISION))
                    {
                        // Selects mails with id 16 or 21, and research entries of type_ 2 in
                        // reverse order. One mail is then added per pair, each from character 117
                        // with the research id and its first result string. Both queries are lazy,
                        // so rds is enumerated again for each mail.
                        IEnumerable<MailData> mds
                            = apdat_.mailData_.Where((m) => ext.util.Extensions.IsAny(m.id_, new int[] { 16, 21 } ));
                        IEnumerable<ResearchData> rds
                            = apdat_.researchData_.Where((r) => r.type_ == 2).Reverse();
                        foreach(MailData md in mds)
                        {
                            foreach(ResearchData rd in rds)
                            {
                                int charaId = 117;
                                MailManager.AddMail(md.id_, charaId, rd.id_, rd.results_[0]);
                            }
                        }
                        return Pop();
                    }
                }

                // カーソル移動
                j = GetText()[state_].Length;
                // Up wraps the cursor from 0 to the last row and moves the window to show the
                // bottom 12 rows; with 79 rows that gives select_ 78 and scrollValue_ 67. Moving
                // above the window's first row scrolls it up by one.
                if(canvas_.CheckKeyRepeat(KEY_UP))
                {
                    select_--;
                    if(select_ < 0)
                    {
                        select_ = j - 1;
                    }
                    if(select_ < scrollValue_)
                    {
                        scrollValue_ = (scrollValue_ - 1 + (j - 12 + 1)) % (j - 12 + 1);
                    }
                    else if(select_ == j - 1)
                    {
                        scrollValue_ = j - 12;
                    }
                }
                else if(canvas_.CheckKeyRepeat(KEY_DOWN))
                {
                    // Down wraps from the last row back to 0 and resets the window to the top.
                    // Passing the 12th visible row scrolls by one: select_ 12 with scrollValue_ 0
                    // gives scrollValue_ 1. The modulus j - 12 + 1 keeps scrollValue_ within 0 to
                    // j - 12.
                    select_++;
                    if(select_ > j - 1)
                    {
                        select_ = 0;
                    }
                    if(select_ > scrollValue_ + 12 - 1)
                    {
                        scrollValue_ = (scrollValue_ + 1) % (j - 12 + 1);
                    }
                    else if(select_ == 0)
                    {
                        scrollValue_ = 0;
                    }
                }

                // The back soft label closes the debug form from the main view.
                if(apdat_.IsPushSoftLabel(3))
                {
                    return formMan_.Pop();
                }
            }
            else if(state_ == STATE_CHARA)
            {
                // Wraps to 0 instead of overflowing: at int.MaxValue - 1 the next value is
                // int.MaxValue % int.MaxValue = 0.
                sebFrame_ = (sebFrame_ + 1) % int.MaxValue;
                int max_size = apdat_.characters_.Length;

                // Left and right change the character shown, wrapping over characters_, and
                // restart its animation.
                if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                {
                    characterIndex_ = (characterIndex_ + 1) % max_size;
                    sebFrame_ = 0;
                }
                else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                {
                    characterIndex_ = (characterIndex_ - 1 + max_size) % max_size;
                    sebFrame_ = 0;
                }

                if(apdat_.IsPushSoftLabel(3))
                {
                    // Returns through ChangeState, so select_ goes back to row 0 while
                    // scrollValue_ is kept.
                    ChangeState(STATE_MAIN);
                }
            }
            else if(state_ == STATE_ATLAS)
            {
                ImageAtlasManager atlasManager = ImageAtlasManager.GetInstance();
                // Stepping runs only when at least one atlas exists, because both steps use the
                // atlas count as the modulus.
                if(atlasManager.GetAtlasCount() > 0)
                {
                    if(canvas_.CheckKeyRepeat(KEY_LEFT))
                    {
                        atlasIndex_ = (atlasIndex_ - 1 + atlasManager.GetAtlasCount()) % atlasManager.GetAtlasCount();
                    }
                    if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                    {
                        // Adding the count before the modulo gives the same result as (atlasIndex_
                        // + 1) % count.
                        atlasIndex_ = (atlasIndex_ + 1 + atlasManager.GetAtlasCount()) % atlasManager.GetAtlasCount();
                    }
                }
                if(apdat_.IsPushSoftLabel(3))
                {
                    state_ = STATE_MAIN;
                }
            }
            else if(state_ == STATE_FUKIDASHI)
            {
                if(canvas_.CheckKeyRepeat(KEY_RIGHT))
                {
                    // Four pages, wrapping in both directions.
                    fukidashiPage_ = (fukidashiPage_ + 1) % FUKIDASHI_PAGE_MAX;
                }
                else if(canvas_.CheckKeyRepeat(KEY_LEFT))
                {
                    fukidashiPage_ = (fukidashiPage_ - 1 + FUKIDASHI_PAGE_MAX) % FUKIDASHI_PAGE_MAX;
                }

                if(apdat_.IsPushSoftLabel(3))
                {
                    state_ = STATE_MAIN;
                }
            }

            // Both counters advance only on frames where Update reaches this point. frame2_ rises
            // by one each time frame_ is a multiple of 10.
            frame_ = (frame_ + 1) % int.MaxValue;
            frame2_ = (frame2_ + (frame_ % 10 == 0 ? 1 : 0)) % int.MaxValue;

            return true;
        }

        /**
         * 描画処理.
         */
        public override void Draw(Graphics g)
        {
            base.Draw(g);

            // Built once here and reused for every row drawn this frame.
            string[][][] texts = GetText();

            g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
            // Clears the whole game area to black before any view draws.
            g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());

            if(state_ == STATE_MAIN)
            {
                g.PushFont(10);

                g.SetColor(AppData.DEF_COLOR_WHITE);
                // Draws at most 12 rows starting at scrollValue_, 14 px apart from y 20, with the
                // label at x 20 and the value at x 130. k = scrollValue_ + j is the absolute row
                // index.
                for(int j = 0; j < 12; j++)
                {
                    if(j >= texts[state_].Length)
                    {
                        break;
                    }
                    int k = scrollValue_ + j;
                    if(k >= texts[state_].Length)
                    {
                        break;
                    }
                    g.DrawString(texts[state_][k][0], 20, 20 + j * 14);
                    g.DrawString(texts[state_][k][1], 130, 20 + j * 14);

                    if(select_ == k)
                    {
                        // The arrow is drawn one pixel higher when frame2_ is odd, so it bobs
                        // every 10 frames.
                        g.DrawString("⇒", 5, 20 + j * 14 + frame2_ % 2 * -1);
                    }
                    // Each visible row gets a 220 by 11 touch area tagged TOUCH_TYPE_SELECT | k,
                    // which carries the absolute row index in the low bits.
                    GameView.AddTouch(g, 12, 5, 20 + j * 14, 220, 11, TOUCH_TYPE_SELECT | k, TouchOption.Create(16));
                }

                g.PopFont();

                // 76 and 77 are the positions of the mail popup row and the tutorial row in
                // GetText, so adding or removing an earlier row means changing these numbers too.
                // For the mail preview, a negative chara_ is drawn as character 117.
                if(select_ == 76)
                {
                    int x = 5;
                    int y = view_.GetGameHeight() - 70;
                    MailData md = apdat_.mailData_[mailPopupIndex_];
                    int charaId = md.chara_;
                    if(charaId < 0)
                    {
                        charaId = 117;
                    }
                    Character chara = apdat_.characters_[charaId];
                    apdat_.DrawFukidashi(g, md.popup_, AppData.ColorBlack, x, y, 215, 22, 203, 33, false, 30);
                    apdat_.DrawSebScale(g, x + 7, y + 2, apdat_.resGame_.seb[15], 0, 50);
                    // The test uses the raw md.chara_, while chara was looked up from the adjusted
                    // id. chara_ 0 draws through DrawChara with fixed arguments; otherwise an
                    // imgId_ other than -1 picks the event sprite, and the plain human sprite
                    // covers the rest.
                    if(md.chara_ == 0)
                    {
                        apdat_.DrawChara(g, x + 211, y + 40, 39, 0, 28, 100);
                    }
                    else if(chara.imgId_ != -1)
                    {
                        apdat_.DrawEventChara(g, x + 211, y + 40, chara, true);
                    }
                    else
                    {
                        apdat_.DrawHuman(g, x + 211, y + 40, 2, 0, chara, 100, -1);
                    }
                }
                else if(select_ == 77)
                {
                    // Draws the chosen tutorial entry near the bottom of the screen.
                    TutorialManager.Draw(g, apdat_.tutorialData_[tutorialIndex_], 15, view_.GetGameHeight() - 60);
                }

                // The scroll bar's touch area receives the total row count, the 12 visible rows
                // and the select tag. Its TOUCH_TYPE_SCROLL value is read and written through
                // scrollValue_.
                GameView.AddTouch(g, 13, 232, 21, 5, 170, TOUCH_TYPE_SCROLL, TouchOption.Create(new int[] { texts[state_].Length, 12, TOUCH_TYPE_SELECT }).Flag(512));
                
                // ボタン
                int y2 = view_.GetGameHeight() - 20;
                // Four sprite buttons from resCom_.seb[8] sit along the bottom, each sending its
                // own code: 16, 17, 19 and 18. frame_ / 10 % 2 alternates 0 and 1 every 10 frames,
                // and each button applies that offset on a different axis or sign so they wobble.
                GameView.AddTouch(g, 25, 20 - frame_ / 10 % 2 * 1, y2, apdat_.resCom_.seb[8], 3, 16, TouchOption.Create().Margin(30, 10, 20, 20));
                GameView.AddTouch(g, 38, 60, y2 - frame_ / 10 % 2 * 1, apdat_.resCom_.seb[8], 2, 17, TouchOption.Create().Margin(15, 15, 20, 20));
                GameView.AddTouch(g, 38, 100, y2 + frame_ / 10 % 2 * 1, apdat_.resCom_.seb[8], 0, 19, TouchOption.Create().Margin(15, 15, 20, 20));
                GameView.AddTouch(g, 25, 140 + frame_ / 10 % 2 * 1, y2, apdat_.resCom_.seb[8], 1, 18, TouchOption.Create().Margin(10, 20, 20, 20));

                // The decision button is drawn only in the main view.
                DrawSelectButton(g);
            }
            else if(state_ == STATE_CHARA)
            {
                // The sprite viewer paints a gray background over the black clear, then shows the
                // character's id and name.
                Lib.FillBox(g, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), AppData.ColorGray);

                Character chara = apdat_.characters_[characterIndex_];

                g.SetColor(AppData.ColorWhite);
                g.DrawString("ID ← " + chara.id_ + " →", 15, 10);
                g.DrawString(chara.name_, 15, 25);

                int x, y, imgId;
                int gap = 35;

                // 4x4
                x = 20;
                y = 25 + 45;
                imgId = 0;
                // Sprite groups are drawn four at a time, 25 px apart, with two groups per line at
                // x 20 and x 120 and 35 px between lines. imgId is the first of four consecutive
                // images in each group.
                for(int j = 0; j < 4; j++)
                    apdat_.DrawHuman(g, x + j * 25, y, imgId + j, sebFrame_, chara, 100, -1);
                x = 20 + 100;
                imgId = 4;
                for(int j = 0; j < 4; j++)
                    apdat_.DrawHuman(g, x + j * 25, y, imgId + j, sebFrame_, chara, 100, -1);

                y += gap;
                x = 20;
                imgId = 8;
                for(int j = 0; j < 4; j++)
                    apdat_.DrawHuman(g, x + j * 25, y, imgId + j, sebFrame_, chara, 100, -1);
                x = 20 + 100;
                imgId = 16;
                for(int j = 0; j < 4; j++)
                    apdat_.DrawHuman(g, x + j * 25, y, imgId + j, sebFrame_, chara, 100, -1);

                y += gap;
                x = 20;
                // Both groups on this line use images 32 to 35 with 0 as the last argument instead
                // of -1. The left group is held at frame 0 and the right one animated with
                // sebFrame_, so still and moving versions sit side by side.
                imgId = 32;
                for(int j = 0; j < 4; j++)
                    apdat_.DrawHuman(g, x + j * 25, y, imgId + j, 0, chara, 100, 0);
                x = 20 + 100;
                imgId = 32;
                for(int j = 0; j < 4; j++)
                    apdat_.DrawHuman(g, x + j * 25, y, imgId + j, sebFrame_, chara, 100, 0);

                y += gap;
                x = 20;
                imgId = 24;
                for(int j = 0; j < 4; j++)
                    apdat_.DrawHuman(g, x + j * 25, y, imgId + j, sebFrame_, chara, 100, -1);
                x = 20 + 100;
                imgId = 28;
                for(int j = 0; j < 4; j++)
                    apdat_.DrawHuman(g, x + j * 25, y, imgId + j, sebFrame_, chara, 100, -1);


                // The sprite view keeps only the outer two bottom buttons, codes 16 and 18.
                int y2 = view_.GetGameHeight() - 20;
                GameView.AddTouch(g, 25, 20 - frame_ / 10 % 2 * 1, y2, apdat_.resCom_.seb[8], 3, 16, TouchOption.Create().Margin(30, 10, 20, 20));
                GameView.AddTouch(g, 25, 140 + frame_ / 10 % 2 * 1, y2, apdat_.resCom_.seb[8], 1, 18, TouchOption.Create().Margin(10, 20, 20, 20));
            }
            else if(state_ == STATE_ATLAS)
            {
                // The atlas view uses a gray background with white text.
                g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
                g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
                g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));

                // Shows the current index next to the atlas count; the index runs from 0 to the
                // count minus 1.
                g.DrawString("アトラスID  << " + atlasIndex_ + "/" + ImageAtlasManager.GetInstance().GetAtlasCount() + " >>", 20, 10);

                // The two arrow sprites wobble every 5 frames and are tagged with the select type
                // plus select_.
                GameView.AddTouch(g, 26, 90 - frame_ / 5 % 2, 15, apdat_.resCom_.seb[8], 0, TOUCH_TYPE_SELECT | select_, TouchOption.Create(4));
                GameView.AddTouch(g, 27, 150 + frame_ / 5 % 2, 15, apdat_.resCom_.seb[8], 1, TOUCH_TYPE_SELECT | select_, TouchOption.Create(4).Margin(10, -30, 0, 0));

                ImageAtlasManager atlasManager = ImageAtlasManager.GetInstance();
                if(atlasManager.GetAtlasCount() > 0)
                {
                    ImageAtlas atlas = atlasManager.GetAtlas(atlasIndex_);
                    Image img = atlas.GetImage();
                    // h stays 240, while w shrinks by the short side over the long side whenever
                    // the image is not square. A square image is drawn 240 by 240.
                    int w = 240, h = 240;

                    if(img.GetWidth() > img.GetHeight())
                    {
                        w = w * img.GetHeight() / img.GetWidth();
                    }
                    if(img.GetWidth() < img.GetHeight())
                    {
                        w = w * img.GetWidth() / img.GetHeight();
                    }

                    int x = 0;
                    int y = view_.GetGameHeight() - h - 20;
                    int step = 8;
                    // Fills the area under the image with an 8 px checkerboard. stepCount starts
                    // at the row number and rises by one per column, so its parity alternates
                    // across both axes between white and light gray.
                    for(int pos_y = 0 ; pos_y < h ; pos_y += step)
                    {
                        int stepCount = pos_y / step;
                        for(int pos_x = 0 ; pos_x < w ; pos_x += step)
                        {
                            int pos_x2 = x + pos_x;
                            int pos_y2 = y + pos_y;
                            if(stepCount % 2 == 0)
                            {
                                g.SetColor(255, 255, 255);
                            }
                            else
                            {
                                g.SetColor(240, 240, 240);
                            }
                            g.FillRect(pos_x2, pos_y2, step, step);
                            stepCount ++;
                        }
                    }
                    // Stretches the whole atlas image into a w by h box at the checkerboard's
                    // corner.
                    g.DrawScaledImage(img, x, y, w, h, 0, 0, img.GetWidth(), img.GetHeight());

                    int pixelX, pixelY, imageMaxSize, imageInfoCount, imageInfoNum;
                    // GetAtlasInfo fills the five counters through out parameters; only pixelX,
                    // pixelY and the two image counts are shown below.
                    atlas.GetAtlasInfo(out pixelX, out pixelY, out imageMaxSize, out imageInfoCount, out imageInfoNum);
                    g.SetColor(255, 255, 255);
                    // Shows pixelY as a percentage of pixelX, padded to 3 by Format, then the two
                    // image counts. The over part appears only when imageInfoNum is below
                    // imageInfoCount and shows the difference between them.
                    g.DrawString("pixel[" + Format((pixelY * 100 / pixelX), 3) + "%]"
                                 + " images["+ imageInfoNum + "/" + imageInfoCount + "枚] "
                                 + (imageInfoNum >= imageInfoCount ? "" : " over[" + (imageInfoCount - imageInfoNum) + "枚]"), 1, view_.GetGameHeight() - 1, 64);
                }
            }
            else if(state_ == STATE_FUKIDASHI)
            {
                Lib.FillBox(g, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), AppData.ColorGray);

                g.SetColor(AppData.ColorWhite);
                // The page number is shown 1-based over the page count.
                g.DrawString((fukidashiPage_ + 1) + "/" + FUKIDASHI_PAGE_MAX, 15, 0);

                int cols = 3;
                // Rows per column fill the height left after a 12 px top and 30 px bottom margin,
                // at 17 px each. For a 320 px height that is (320 - 42) / 17 = 16 rows, so a page
                // of 3 columns holds 48 bubbles.
                int rows = (view_.GetGameHeight() - 12 - 30) / 17;

                for(int j = 0; j < cols; j++)
                {
                    for(int i = 0; i < rows; i++)
                    {
                        // index counts down each column and then across, offset by whole pages:
                        // for page 1, column 2 and row 3 with 16 rows it is 3 + 32 + 48 = 83.
                        // Bubbles stop at 144. The break leaves only the current column, and later
                        // columns break at once because their indices are higher.
                        int index = i + j * rows + fukidashiPage_ * cols * rows;
                        if(index >= 145)
                        {
                            break;
                        }

                        int x = j * 80 - 2;
                        int y = i * 17 + 12;

                        apdat_.resCom_.DrawSeb(g, x + 42, y + 21, 10);
                        // Each bubble is an 80 by 10 slice of the bubble sheet taken at y = index
                        // * 10, drawn over the sprite placed by DrawSeb.
                        g.DrawImage(apdat_.resFukidashi_.img[0], x, y + 4, 0, index * 10, 80, 10);
                    }
                }

                int y2 = view_.GetGameHeight() - 20;
                GameView.AddTouch(g, 25, 20 - frame_ / 10 % 2 * 1, y2, apdat_.resCom_.seb[8], 3, 16, TouchOption.Create().Margin(30, 10, 20, 20));
                GameView.AddTouch(g, 25, 140 + frame_ / 10 % 2 * 1, y2, apdat_.resCom_.seb[8], 1, 18, TouchOption.Create().Margin(10, 20, 20, 20));
            }
        }

        void DrawSelectButton(Graphics g)
        {
            // Draws a 60 by 30 decision button in the bottom-right corner and registers a touch
            // area sending code 20 over the same rectangle.
            int width = 60;
            int height = 30;
            int x = view_.GetGameWidth() - width;
            int y = view_.GetGameHeight() - height;
            g.SetColor(AppData.DEF_CURSOR_COLOR);
            g.DrawRect2(x, y, width + 1, height + 1);

            // While the decision key is held, the button is filled cyan so the press shows on
            // screen.
            if(canvas_.CheckKeyState(KEY_DECISION))
            {
                g.SetColor(0, 255, 255);
                g.FillRect(x + 1, y + 1, width, height);
            }

            Lib.DrawString2(g, "決定", x, y, width, height, 34);
            GameView.AddTouch(g, 5, x, y, width, height, 20, TouchOption.Create().Margin(0, 0, 0, 0));
        }

        /**
         * 再開.
         */
        public override bool Resume()
        {
            // Adds nothing to the base resume and reports success.
            base.Resume();
            return true;
        }

        /**
         * 終了.
         */
        public override bool Finish()
        {
            base.Finish();
            return true;
        }

        void ChangeState(int state)
        {
            // Every state change made through this method resets select_ to 0 but leaves
            // scrollValue_ as it was.
            state_ = state;
            select_ = 0;
        }

        /**
         * タッチ値の取得.
         */
        public override int GetTouchValue(int type, int index)
        {
            // Drops the low 16 bits, so a row-tagged touch such as TOUCH_TYPE_SELECT | 5 matches
            // its case. Select and scroll return this form's own fields, and any other type goes
            // to the base form.
            type = (int)(type & 0xFFFF0000L);
            switch(type)
            {
                case TOUCH_TYPE_SELECT:
                    return select_;
                	
                case TOUCH_TYPE_SCROLL:
                    return scrollValue_;

                default:
                    return base.GetTouchValue(type, index);
            }
        }

        /**
         * タッチ値の設定.
         */
        public override void SetTouchValue(int type, int value)
        {
            // Uses the same masking as GetTouchValue. A select touch writes value straight into
            // select_ and a scroll touch into scrollValue_, with no range check here; other types
            // go to the base form.
            type = (int)(type & 0xFFFF0000L);
            switch(type)
            {
            case TOUCH_TYPE_SELECT:
                select_ = value;
                break;
                
            case TOUCH_TYPE_SCROLL:
                scrollValue_ = value;
                break;
                
            default:
                base.SetTouchValue(type, value);
                break;
            }
        }
    }
}
