using System.Collections.Generic;
using UnityEngine;
using System;

 #region 邮件系统
 public class Mail
 {
     public EMailType Type;
     public int Id;
     public string Sender;
     public int CreateTime;
     public string Title;
     public string Content;

     public int ReceiveGold;
     public int ReceiveMeat;
     public int ReceiveCrystal;
     public int ReceiveBlood1;
     public int ReceiveBlood2;
     public int ReceiveBlood3;
     public int ReceiveBlood4;
     public int ReceiveSpirite;
     public int ReceiveHeart;
     public string ReceiveMonsters = string.Empty;

     public int BattleTime;
     public int EnemyId;
     public string EnemyName;
     public int EnemyMedal;
     public int EnemyLevel; 
     public int Result;
     public int DestroyPartion;
     public int Star;
     public int AwardGold;
     public int AwardMeat;
     public int AwardMedal;

     public string ReplayId;
     public int Revenge;

     public string Monsters;

     public GameObject GameObject;

     public override string ToString()
     {
         // The field order here must match the 30-field branch of LoadOfString, index for index;
         // EnemyLevel and ReceiveHeart come last, after Monsters. The server's free text is written
         // through EscapeSeparators, so a '^' or ';' in it splits neither the fields nor the mails.
         string info = string.Empty;
         info += (int)Type + "^";
         info += Id + "^";
         info += EscapeSeparators(Sender) + "^";
         info += CreateTime + "^";
         info += EscapeSeparators(Title) + "^";
         info += EscapeSeparators(Content) + "^";
         info += ReceiveGold + "^";
         info += ReceiveMeat + "^";
         info += ReceiveCrystal + "^";
         info += ReceiveBlood1 + "^";
         info += ReceiveBlood2 + "^";
         info += ReceiveBlood3 + "^";
         info += ReceiveBlood4 + "^";
         info += ReceiveSpirite + "^";
         info += ReceiveMonsters + "^";
         info += BattleTime + "^";
         info += EnemyId + "^";
         info += EscapeSeparators(EnemyName) + "^";
         info += EnemyMedal + "^";
         info += Result + "^";
         info += DestroyPartion + "^";
         info += Star + "^";
         info += AwardGold + "^";
         info += AwardMeat + "^";
         info += AwardMedal + "^";
         info += ReplayId + "^";
         info += Revenge + "^";
         info += Monsters + "^";
         info += EnemyLevel + "^";
         info += ReceiveHeart;
         return info;
     }

     // '%', '^' and ';' are written as %25, %5E and %3B; saved text that holds none of these codes
     // reads back as it was.
     private static string EscapeSeparators(string text)
     {
         return (text ?? string.Empty).Replace("%", "%25").Replace("^", "%5E").Replace(";", "%3B");
     }

     private static string UnescapeSeparators(string text)
     {
         return text.Replace("%5E", "^").Replace("%3B", ";").Replace("%25", "%");
     }

     public void LoadOfString(string info)
     {
         // Two layouts are accepted: 25 fields without the four blood counts and the spirit count,
         // and the 30-field layout that ToString writes. Any other count goes to the 30-field
         // branch and throws once an index runs past the end.
         string[] kids = info.Split("^".ToCharArray());
         // The shorter layout has no blood or spirit fields, so from ReceiveMonsters on every
         // index sits 5 lower than in the full layout (ReceiveMonsters is 9 here and 14 there).
         if (kids.Length == 25)
         {
             int typeN = int.Parse(kids[0]);
             Type = (EMailType)typeN;
             Id = int.Parse(kids[1]);
             Sender = UnescapeSeparators(kids[2]);
             CreateTime = int.Parse(kids[3]);
             Title = UnescapeSeparators(kids[4]);
             Content = UnescapeSeparators(kids[5]);

             ReceiveGold = int.Parse(kids[6]);
             ReceiveMeat = int.Parse(kids[7]);
             ReceiveCrystal = int.Parse(kids[8]);
             ReceiveMonsters = kids[9];
             BattleTime = int.Parse(kids[10]);
             EnemyId = int.Parse(kids[11]);
             EnemyName = UnescapeSeparators(kids[12]);
             EnemyMedal = int.Parse(kids[13]);
             Result = int.Parse(kids[14]);
             DestroyPartion = int.Parse(kids[15]);
             Star = int.Parse(kids[16]);
             AwardGold = int.Parse(kids[17]);
             AwardMeat = int.Parse(kids[18]);
             AwardMedal = int.Parse(kids[19]);
             ReplayId = kids[20];
             Revenge = int.Parse(kids[21]);
             Monsters = kids[22];
             EnemyLevel = int.Parse(kids[23]);
             ReceiveHeart = int.Parse(kids[24]);
         }
         else
         {
             int typeN = int.Parse(kids[0]);
             Type = (EMailType)typeN;
             Id = int.Parse(kids[1]);
             Sender = UnescapeSeparators(kids[2]);
             CreateTime = int.Parse(kids[3]);
             Title = UnescapeSeparators(kids[4]);
             Content = UnescapeSeparators(kids[5]);

             ReceiveGold = int.Parse(kids[6]);
             ReceiveMeat = int.Parse(kids[7]);
             ReceiveCrystal = int.Parse(kids[8]);
             ReceiveBlood1 = int.Parse(kids[9]);
             ReceiveBlood2 = int.Parse(kids[10]);
             ReceiveBlood3 = int.Parse(kids[11]);
             ReceiveBlood4 = int.Parse(kids[12]);
             ReceiveSpirite = int.Parse(kids[13]);
             ReceiveMonsters = kids[14];
             BattleTime = int.Parse(kids[15]);
             EnemyId = int.Parse(kids[16]);
             EnemyName = UnescapeSeparators(kids[17]);
             EnemyMedal = int.Parse(kids[18]);
             Result = int.Parse(kids[19]);
             DestroyPartion = int.Parse(kids[20]);
             Star = int.Parse(kids[21]);
             AwardGold = int.Parse(kids[22]);
             AwardMeat = int.Parse(kids[23]);
             AwardMedal = int.Parse(kids[24]);
             ReplayId = kids[25];
             Revenge = int.Parse(kids[26]);
             Monsters = kids[27];
             EnemyLevel = int.Parse(kids[28]);
             ReceiveHeart = int.Parse(kids[29]);
         }
     }
 }

 public class MailSystem : KernelSystem
 {


     public System.Collections.Generic.Dictionary<int, Mail> mMails;

     public List<int> mSystemMails;
     public List<int> mAttackMails;
     public List<int> mDefenseMails;

     public int mSystemNewMails;
     public int mAttackNewMails;
     public int mDefenseNewMails;

     public MailSystem()
     {
         mMails = new System.Collections.Generic.Dictionary<int, Mail>();
         mSystemMails = new List<int>();
         mAttackMails = new List<int>();
         mDefenseMails = new List<int>();
     }

     /// <summary>
     /// Rebuilds the three per-type id lists from the saved text, with mails split by ';'. An empty
     /// saved string leaves every list empty.
     /// </summary>
     public bool Init()
     {
         string mailsInfo = LocalSaved.Instance.Mails;
         if (mailsInfo.Length > 0)
         {
             var kids = mailsInfo.Split(";".ToCharArray());
             for (int i = 0; i < kids.Length; i++)
             {
                 // A mail that fails to parse, or whose id is already in mMails (Dictionary.Add
                 // throws), is skipped and the rest still load.
                 try
                 {
                     Mail mail = new Mail();
                     mail.LoadOfString(kids[i]);

                     // Types other than System, Attack and Defense are parsed but not kept.
                     switch (mail.Type)
                     {
                         case EMailType.System:
                             mMails.Add(mail.Id, mail);
                             mSystemMails.Add(mail.Id);
                             break;
                         case EMailType.Attack:
                             mMails.Add(mail.Id, mail);
                             mAttackMails.Add(mail.Id);
                             break;
                         case EMailType.Defense:
                             mMails.Add(mail.Id, mail);
                             mDefenseMails.Add(mail.Id);
                             break;
                     }
                 }
                 catch (Exception)
                 {
                     
                 }
             }
         }

        return true;
     }

     /// <summary>
     /// Only ids still in the three lists are written, in the order system, defence, attack, so the
     /// saved text keeps what the lists hold and not everything in mMails.
     /// </summary>
     public void SaveMails()
     {
         string sm = string.Empty;
         foreach (var id in mSystemMails)
         {
             Mail mm = mMails[id];
             sm += mm.ToString()+";";
         }
         foreach (var id in mDefenseMails)
         {
             Mail mm = mMails[id];
             sm += mm.ToString()+";";
         }
         foreach (var id in mAttackMails)
         {
             Mail mm = mMails[id];
             sm += mm.ToString()+";";
         }
         if (sm.Length > 0)
         {
             sm = sm.Substring(0, sm.Length - 1);
         }
         LocalSaved.Instance.Mails = sm;
         LocalSaved.Instance.SaveMail();
     }

     /// <summary>
     /// An empty id returns at once. Only the first defence mail whose ReplayId matches has its
     /// revenge flag cleared, and it is saved right away.
     /// </summary>
     public void ClearRevengeId(string revengeId)
     {
         if (revengeId.Length == 0)
         {
             return;
         }
        //清除复仇标志
        foreach (var id in mDefenseMails)
        {
            Mail mm = mMails[id];
            if (mm.ReplayId.Equals(revengeId))
            {
                mm.Revenge = 0;
                SaveMails();
                break;
            }
        }
     }

     /// <summary>
     /// Blanks the replay ids on every attack and defence mail, then writes the store once.
     /// </summary>
     public void ClearReplayId()
     {
         foreach (var id in mDefenseMails)
         {
             Mail mm = mMails[id];
             mm.ReplayId = string.Empty;
         }
         foreach (var id in mAttackMails)
         {
             Mail mm = mMails[id];
             mm.ReplayId = string.Empty;
         }
         SaveMails();
     }

     public void OnSC_Mail(XTable msg)
     {
         Mail mail = new Mail();
         try
         {
             mail.Type = EMailType.System;
             mail.Id = msg.Int("IdNumber");
             mail.Sender = msg.String("Sender");
             mail.Title = msg.String("Title");
             mail.Content = msg.String("Content");
             mail.ReceiveGold = msg.Int("Gold");
             mail.ReceiveMeat = msg.Int("Meat");
             mail.ReceiveCrystal = msg.Int("Crystal");
             mail.ReceiveBlood1 = msg.Int("Blood1");
             mail.ReceiveBlood2 = msg.Int("Blood2");
             mail.ReceiveBlood3 = msg.Int("Blood3");
             mail.ReceiveBlood4 = msg.Int("Blood4");
             mail.ReceiveSpirite = msg.Int("SpiritNum");
             mail.ReceiveHeart = msg.Int("Heart");
             mail.CreateTime = msg.Int("CreateTime");
             mail.ReceiveMonsters = string.Empty;
             // A repeated id is ignored, so the mail is not counted as new and not saved a second
             // time.
             if (!mMails.ContainsKey(mail.Id))
             {
                 mMails.Add(mail.Id, mail);
                 mSystemMails.Add(mail.Id);
                 // Each list keeps at most 40 ids. At the 41st, the oldest (index 0) leaves the
                 // list and so is left out of the next save.
                 if (mSystemMails.Count > CommonSettings.MailMaxNumber)
                 {
                     mSystemMails.RemoveAt(0);
                 }
                 mSystemNewMails++;

                 SaveMails();
             }
         }
         catch (Exception ex)
         {
             Debug.Log(ex.Message);
         }
     }

     public void OnSC_DefenseMail(XTable msg)
     {
         Mail mail = new Mail();
         try
         {
             mail.Type = EMailType.Defense;
             mail.Id = msg.Int("IdNumber");
             mail.BattleTime = msg.Int("BattleTime");
             mail.EnemyId = msg.Int("EnemyId");
             mail.EnemyName = msg.String("EnemyName");
             mail.EnemyMedal = msg.Int("EnemyMedal");
             mail.Result = msg.Int("DefenseResult");
             mail.DestroyPartion = msg.Int("DestroyPartion");

             mail.AwardMedal = msg.Int("AwardMedal");
             mail.AwardGold = msg.Int("Gold");
             mail.AwardMeat = msg.Int("Meat");

             mail.ReplayId = msg.String("RId");
             mail.Revenge = msg.Int("Revenge");

             mail.Monsters = msg.String("Monsters");
             mail.EnemyLevel = msg.Int("EnemyLevel");
             mail.Star = msg.Int("Star"); 
             // Only a defence mail that is new also goes into MailsPop, the queue that Update
             // checks to open the battle log.
             if (!mMails.ContainsKey(mail.Id))
             {
                 mMails.Add(mail.Id, mail);
                 mDefenseMails.Add(mail.Id);
                 if (mDefenseMails.Count > CommonSettings.MailMaxNumber)
                 {
                     mDefenseMails.RemoveAt(0);
                 }
                 mDefenseNewMails++;

                 SaveMails();
                 MailsPop.Add(mail);
             }
         }
         catch (Exception)
         {

         }
     }

     public void OnSC_AttackMail(XTable msg)
     {
         Mail mail = new Mail();
         try
         {
             mail.Type = EMailType.Attack;
             mail.Id = msg.Int("IdNumber");
             mail.BattleTime = msg.Int("BattleTime");
             mail.EnemyId = msg.Int("EnemyId");
             mail.EnemyName = msg.String("EnemyName");
             mail.EnemyMedal = msg.Int("EnemyMedal");
             mail.Result = msg.Int("AttackResult");
             mail.DestroyPartion = msg.Int("DestroyPartion");
             mail.Star = msg.Int("Star");
             mail.AwardMedal = msg.Int("AwardMedal");
             mail.AwardGold = msg.Int("Gold");
             mail.AwardMeat = msg.Int("Meat");
             mail.ReplayId = msg.String("RId");
             mail.Monsters = msg.String("Monsters");
             mail.EnemyLevel = msg.Int("EnemyLevel");
             if (!mMails.ContainsKey(mail.Id))
             {
                 mMails.Add(mail.Id, mail);
                 mAttackMails.Add(mail.Id);
                 if (mAttackMails.Count > CommonSettings.MailMaxNumber)
                 {
                     mAttackMails.RemoveAt(0);
                 }
                 mAttackNewMails++;
                 SaveMails();
             }
         }
         catch (Exception)
         {

         }
     }

     public void SendSystemMail(XTable msg)
     {
         msg["ProtoName"] = "CS_SENDSYSTEMMAIL";
         GameApp.SendServerXtable(msg);
     }

     /// <summary>
     /// Asks the server to hand out the attachments of one system mail. Nothing local is changed
     /// here.
     /// </summary>
     public void ReceiveSystemMail(int mailId)
     {
         XTable msg = new XTable();
         msg["MailId"] = mailId;
         msg["ProtoName"] = "CS_RECEIVESYSTEMMAIL";

         GameApp.SendServerXtable(msg);
     }

     private bool mIsPop;
     public List<Mail> MailsPop = new List<Mail>();
     private float TimeToPop = 5;
     /// <summary>
     /// Opens the battle log at most once per run: it waits until the player town exists, counts
     /// down 5 seconds of elapsed time, and then sets mIsPop whether or not anything was queued.
     /// For example, with a 0.5 elapsed step the check runs on the tenth update after the town
     /// appears.
     /// </summary>
     public void Update(float elapsed)
     {
         if (!mIsPop)
         {
             if (GameApp.GameWorld.PlayerTown != null)
             {
                 TimeToPop -= elapsed;
                 if (TimeToPop <= 0)
                 {
                     if (MailsPop.Count > 0)
                     {
                         GameApp.GameGui.OpenUI(EUiPanel.Battlelog);
                     }
                     mIsPop = true;
                 }
             }
         }
     }

     /// <summary>
     /// Empties the store in memory only; the saved text is untouched.
     /// </summary>
     public void Quit()
     {
         mMails.Clear();
         mSystemMails.Clear();
         mAttackMails.Clear();
         mDefenseMails.Clear();
     }
 }
 #endregion
