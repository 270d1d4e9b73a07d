/*
 * Builds a battle replay as one text string. Each recording method appends an entry: a
 * one-character type code, the time in hundredths of a second in base 62 padded with '_' to three
 * characters, and its own fields, ending with '^'. Begin resets the state and, for three battle
 * types, writes the opening entry; Update advances the timer only while running. Each instance id
 * an entry writes is also kept in mActors. End can then swap ids for short indexes, append a
 * closing 'a' entry and shift later times before OptimizeRecord shortens, compresses and
 * Base64-encodes the text.
 */
using System.Collections.Generic;
using UnityEngine;


public class BattleRecorder
{
	/// <summary>
	/// True only after End has finished the record; every recording method then stops appending
	/// until Begin clears it.
	/// </summary>
	public bool IsRecordOver
	{
		get { return mIsRecordOver; }
	}
	public bool IsRunning
	{
		get { return mIsRunning; }
	}
	/// <summary>
	/// The '^'-separated raw entries while recording; after End, the encoded record with the
	/// version prefix and a '*'-wrapped length.
	/// </summary>
	public string Result
	{
		get { return mResult; }
		set { mResult = value; }
	}
    /// <summary>
    /// Record_Death stores a death animation as its index and length inside this string, so the
    /// stored pair only names an animation against this same string.
    /// </summary>
    public string AnimationStr
    {
        get{ return mAnimationStr;}
        set { mAnimationStr = value;}
    }
    public string RecordVersion
    {
        get { return mRecordVersion;}
    }
    
	/// <summary>
	/// mIsRecordOver keeps its default false, and mAnimationStr keeps its field initializer.
	/// </summary>
	public BattleRecorder()
	{

		mIsRunning		= false;
		mTimer			= 0.0f;
		mResult			= string.Empty;
		mActors			= new Dictionary<int, int>();
		mSpringTargets  = new Dictionary<int, List<AttackTarget>>();
		mSpringNum      = 0;

	}


	//=============================================================
	public virtual void Begin()
	{
		// Resets the timer, the record and the actor set so the same recorder can be reused for
		// another battle.
		mIsRunning		= true;
		mIsRecordOver	= false;
		mTimer			= 0.0f;
		mResult			= string.Empty;
		mActors.Clear();
		
		// Only Online, NpcDefense and NpcAttack battles get the opening town entry; otherwise End
		// still treats whichever entry comes first as the one to clean and decode.
		if(GameApp.BattleSystem.Context.Settlement != null)
		{
			if(GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.Online 
                || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcDefense 
                || GameApp.BattleSystem.Context.Settlement.BattleType == EBattleType.NpcAttack)
			{
				Record_EnterBattle();
			}	
		}
		
	}
	
	/// <summary>
	/// Finishes the record once: only a running recorder with some entries is processed, and
	/// afterwards IsRunning is false and IsRecordOver is true. The order matters: times are read
	/// and shifted through their Substring(1, 3) field before OptimizeRecord removes repeated time
	/// fields, and the version and length go on only after encoding.
	/// </summary>
	public virtual void End()
	{
		if(mIsRunning && mResult != string.Empty)
		{
			// The first entry is split off so it can be cleaned of the symbols OptimizeRecord uses
			// as shorthands, and so its ids can be written differently from the rest.
			string[] originStr = mResult.Split('^');
			string firstEntry = string.Empty;
			firstEntry +=	DeleteSpecialSymbolInName(originStr[0]);
			// Replace drops the first entry's text but keeps its '^', so otherEntries starts with
			// '^' and the two parts join back directly.
			string otherEntries = mResult.Replace(originStr[0], string.Empty);
			List<int> actorIds = new List<int>();
			List<string> Actors = new List<string>();
			foreach(int key in mActors.Keys)
			{
				actorIds.Add(key);
			}
			// Longer ids go first, so that no id is replaced inside a longer one that holds its digits.
			actorIds.Sort((a, b) => b.ToString().Length - a.ToString().Length);
			
			// Each actor instance id is replaced by its 1-based index, in that order, in base 62.
			for(int i = 1; i <= actorIds.Count; i++)
			{
				// Indexes from 62 up already take two base-62 digits; a smaller index gets a '_'
				// so it also takes two characters.
				if(i >= 62)
				{
					otherEntries = otherEntries.Replace("" + actorIds[i - 1],"" + Coding.To62Coding(i));
					// In the first entry each index is wrapped in '@' so the loop below can find
					// exactly these tokens and rewrite them in decimal.
					firstEntry = firstEntry.Replace("" + actorIds[i - 1],"@"+ Coding.To62Coding(i)  + "@");
					
					Actors.Add("@" + Coding.To62Coding(i) + "@");
				}
				else
				{
					otherEntries = otherEntries.Replace("" + actorIds[i - 1],"" + Coding.To62Coding(i) + "_");
					firstEntry = firstEntry.Replace("" + actorIds[i - 1],"@"+ Coding.To62Coding(i) + "_@");
					
					Actors.Add("@" + Coding.To62Coding(i) + "_@");
				}
			}
			// The first entry ends up with actor indexes in decimal rather than base 62, and the
			// '@' wrappers go with them.
			for(int i = 0; i < Actors.Count; i++)
			{
				firstEntry = firstEntry.Replace(Actors[i],"" + Coding.To10Coding(Actors[i].Replace("@", string.Empty)));
			}
						
			mResult = firstEntry + otherEntries;
			
			// The raw record ends with '^', so the last split piece is empty and Length - 2 is the
			// last entry; characters 1 to 3 are its padded time.
			string[] result1 = mResult.Split('^');
			
			// Past the time limit End returns here, leaving IsRunning true and IsRecordOver false,
			// with the ids already replaced in mResult.
			if(T(mTimer) > 119164)
			{
				return;
			}
			// The closing 'a' entry is dated 150 hundredths after the last entry and gets no
			// trailing '^'. Example: a last entry at 1000 gives a closing time of 1150.
			mResult = mResult + "a" + Coding.To62Coding(Coding.To10Coding(result1[ result1.Length - 2].Substring(1, 3)) + 150);
			AddReplaceSign(Coding.To62Coding(Coding.To10Coding(result1[ result1.Length - 2].Substring(1, 3)) + 150).Length, 3);
			string[] result2 =mResult.Split('^'); 
			// With more than four pieces, the gap between the first and fourth entries' times is
			// checked. A gap of 300 or more moves every later entry back so the fourth lands 200
			// after the first. Example: first at 100, fourth at 900, gap 800; each later time
			// drops by 600, so 900 becomes 300.
			if(result2.Length > 4)
			{
				int value = Coding.To10Coding(result2[3].Substring(1, 3)) - Coding.To10Coding(result2[0].Substring(1, 3));
				if(value >= 300)
				{
					for(int i = 1; i < result2.Length; i++)
					{
						int newValue = Coding.To10Coding(result2[i].Substring(1, 3)) - value + 200;
						string newRecordTime = Coding.To62Coding(newValue);
						// The shifted time is padded with '_' to three characters so Substring(1,
						// 3) still reads the time field.
						while(newRecordTime.Length < 3)
						{
							newRecordTime = "" +  newRecordTime + "_";
						}
						result2[i] = result2[i].Substring(0, 1) + newRecordTime + result2[i].Substring(4);
					}


				}
				// The pieces are joined again with '^' whether or not they were shifted.
				mResult = string.Empty;

				for(int i = 0;i < result2.Length;i++)
				{
					mResult += result2[i];
					if(i != result2.Length -1)
					{
						mResult  += "^"; 
					}
				}	
			}

			// OptimizeRecord writes its encoded output into mResult itself, so its return value is
			// not needed here.
			OptimizeRecord(mResult);

			// The length is that of the Base64 text, because the right side is built before
			// mResult is reassigned. Example: 40 characters of Base64 give the version text, the
			// Base64, then *40*.
			mResult = RecordVersion + mResult + "*"+ mResult.Length + "*";
			mIsRunning	   = false;
			mIsRecordOver = true;
		}

	}

	/// <summary>
	/// Strips each character that OptimizeRecord uses as a one-character shorthand, '@' among them,
	/// which End also uses to wrap indexes; '&lt;' and '^' are left in place.
	/// </summary>
	public string DeleteSpecialSymbolInName(string str)
	{	
		if(str.Contains("@"))
		{
			str = str.Replace("@", string.Empty);
		}
		if(str.Contains("#"))
		{
			str = str.Replace("#", string.Empty);
		}
		if(str.Contains("$"))
		{
			str = str.Replace("$", string.Empty);
		}
		if(str.Contains("%"))
		{
			str = str.Replace("%", string.Empty);
		}
		if(str.Contains("&"))
		{
			str = str.Replace("&", string.Empty);
		}
		if(str.Contains("("))
		{
			str = str.Replace("(", string.Empty);
		}
		if(str.Contains(")"))
		{
			str = str.Replace(")", string.Empty);
		}
		if(str.Contains("!"))
		{
			str = str.Replace("!", string.Empty);
		}
		if(str.Contains("`"))
		{
			str = str.Replace("`", string.Empty);
		}
		if(str.Contains("|"))
		{
			str = str.Replace("|", string.Empty);
		}
		if(str.Contains("."))
		{
			str = str.Replace(".", string.Empty);
		}
		if(str.Contains(">"))
		{
			str = str.Replace(">", string.Empty);
		}
		if(str.Contains(":"))
		{
			str = str.Replace(":", string.Empty);
		}
		if(str.Contains("?"))
		{
			str = str.Replace("?", string.Empty);
		}
		if(str.Contains("]"))
		{
			str = str.Replace("]", string.Empty);
		}
		if(str.Contains("\\"))
		{
			str = str.Replace("\\", string.Empty);
		}
		return str;

	}
	

	/// <summary>
	/// Works in stages. Entries that share a time with the entry before lose their time field,
	/// frequent prefixes become single characters, and the text is UTF-8 encoded, compressed with
	/// CLZF2 and Base64-encoded. Every entry needs at least four characters for Substring(1, 3),
	/// and the output is also stored in mResult.
	/// </summary>
	public string OptimizeRecord(string record)
	{
		string[] originStrArray = record.Split('^');
		for (int i = 0; i < originStrArray.Length - 1; i++)
		{
			// The '<' goes in after position 4, so a marked entry still keeps its time for the
			// next comparison, and a run of equal times is marked entry by entry.
			if (originStrArray[i].Substring(1, 3) == originStrArray[i + 1].Substring(1, 3))
			{
				// The marker goes right after the time field.
				originStrArray[i + 1] = originStrArray[i + 1].Insert(4, "<");
			}
		}
		for (int i = 0; i < originStrArray.Length; i++)
		{
			if (originStrArray[i].Contains("<"))
			{
				// Marked entries drop their time field. Example: a type-5 entry with time abc and
				// the marker becomes 5 followed directly by '<' and its fields.
				originStrArray[i] = originStrArray[i].Remove(1, 3);
			}
		}
		mResult = string.Empty;
		for(int i = 0;i < originStrArray.Length;i++)
		{
			mResult += originStrArray[i];
			if(i != originStrArray.Length -1)
			{
				mResult  += "^"; 
			}
		}
		//-------------------------------------------------------------------------optimize record by the fact that there is too much same data
		mResult = mResult.Replace("^2","@");
		// Each '^' before a type code 2 to 9 is folded into a single character; type 1 and the
		// lettered types keep their '^'.
		mResult = mResult.Replace("^3","#");
		mResult = mResult.Replace("^4","$");
		mResult = mResult.Replace("^5","%");
		mResult = mResult.Replace("^6","&");
		mResult = mResult.Replace("^7","(");
		mResult = mResult.Replace("^8",")");
		mResult = mResult.Replace("^9","!");

		// Runs after the '^' replacements because it matches their output: a shorthand followed by
		// the same-time marker becomes a second character, so '^2<' ends as '`'.
		mResult = mResult.Replace("@<","`");
		mResult = mResult.Replace("#<","|");
		mResult = mResult.Replace("$<",".");
		mResult = mResult.Replace("%<",">");
		mResult = mResult.Replace("&<",":");
		mResult = mResult.Replace("(<","?");
		mResult = mResult.Replace(")<","]");
		mResult = mResult.Replace("!<","\\");

		//=============================================================
		byte[] uncompressed = System.Text.Encoding.UTF8.GetBytes(mResult);

		// CLZF2 output is binary, so Base64 turns it back into text that can sit between the
		// version prefix and the length.
		byte[] compress = CLZF2.Compress(uncompressed);

		mResult = System.Convert.ToBase64String(compress);

		return mResult;
	}
	
	/// <summary>
	/// Compares with the recorder held by GameApp.BattleSystem, not this instance, and accepts the
	/// version text anywhere in the record, not only as a prefix.
	/// </summary>
	public bool CheckIsSameRecordVersion(string battleRecord)
	{
		if(battleRecord.Contains(GameApp.BattleSystem.Recorder.RecordVersion))
		{
			return true;
		}
		
		return false;
	}
	
	
	/// <summary>
	/// The timer advances only while running, and End clears IsRunning, so times stop growing once
	/// a record is finished.
	/// </summary>
	public virtual void Update(float elapse)
	{
		if(mIsRunning)
		{
			mTimer += elapse;
		}
	}



	public virtual void Record_EnterBattle()
	{
		// Every recording method ignores events once the timer in hundredths passes 119164.
		if(T(mTimer) > 119164)
		{
			return;
		}
		if(!mIsRunning)
		{
			return;
		}
		if(mIsRecordOver)
		{
			return;
		}
		
		// The opening entry is type '1', the time, then the current town's table converted to text
		// through XDataExchange.Lua.
		mResult += "1";
		mResult += Coding.To62Coding(T(mTimer));       // 记录当前的时间
		AddReplaceSign(Coding.To62Coding( T(mTimer)).Length,3); 
		Debug.Log(GameApp.GameWorld.CurrentTown.GetTownXTable().ToString());
		mResult += XDataExchange.Lua.GetString(GameApp.GameWorld.CurrentTown.GetTownXTable());
		mResult += '^';
	}
	
	
	public virtual void Record_CreateMonster(Monster monster)
	{
		if(T(mTimer) > 119164)
		{
			return;
		}
		if(!mIsRunning || monster == null)
		{
			return;
		}
		if(mIsRecordOver)
		{
			return;
		}
		
		// Monster entry: the template id padded to two characters, then the instance id in decimal
		// so End can find and replace it, then side, row and column in unpadded base 62.
		mResult += "2";
		mResult += Coding.To62Coding(T(mTimer));
		AddReplaceSign(Coding.To62Coding( T(mTimer)).Length,3);
		mResult += Coding.To62Coding(monster.Template.TemplateID);
		AddReplaceSign(Coding.To62Coding( monster.Template.TemplateID).Length,2);
		// Ids are written with no separator; End later swaps them for two-character indexes, which
		// gives them a fixed width.
		mResult += monster.gameObject.GetInstanceID();
		mResult += Coding.To62Coding((int)monster.BattleUnitComp.Side);
		mResult += Coding.To62Coding(monster.BattleUnitComp.PosR);
		mResult += Coding.To62Coding(monster.BattleUnitComp.PosC);
		mResult += '^';
		
		// 把怪物加到相遇的怪物集合中!
		if(!mActors.ContainsKey(monster.gameObject.GetInstanceID()))
		{
			mActors[monster.gameObject.GetInstanceID()] = 1;
		}
	}
	public virtual void Record_CreateMagic(Vector2 pos, MagicTemplate template,int type)
	{
		// Only the time limit and IsRecordOver gate this entry, so it is written whether or not
		// Begin has set IsRunning.
		if(T(mTimer) > 119164)
		{
			return;
		}
		if(mIsRecordOver)
		{
			return;
		}
		
		mResult += "3";
		mResult += Coding.To62Coding(T(mTimer));
		AddReplaceSign(Coding.To62Coding( T(mTimer)).Length,3);
		mResult += Coding.To62Coding(template.TemplateID);
		AddReplaceSign(Coding.To62Coding( template.TemplateID).Length,2);
		// Positions are stored in whole hundredths. For example, 2.7 is recorded as 270.
		mResult += Coding.To62Coding((int)(pos.x*100));
		AddReplaceSign(Coding.To62Coding( (int)(pos.x*100)).Length,4);
		mResult += Coding.To62Coding((int)(pos.y*100));
		AddReplaceSign(Coding.To62Coding( (int)(pos.y*100)).Length,4);
		// Type 1 or 2 adds a trailing flag; any other value adds nothing.
		if(type == 1)
		{
			mResult += "1";
		}
		if(type == 2)
		{
			mResult += "2";			
		}
		
		mResult += '^';
	}
	public virtual void Record_CreateAttack(AttackObject attack)
	{
		if(T(mTimer) > 119164)
		{
			return;
		}
		if(mIsRecordOver)
		{
			return;
		}
		
		mResult += "4";
		mResult += Coding.To62Coding(T(mTimer));
		AddReplaceSign(Coding.To62Coding( T(mTimer)).Length,3);
		// A missing caster or target is written as 0 and is not added to mActors.
		mResult += attack.Caster != null ? attack.Caster.gameObject.GetInstanceID() : 0;
		mResult += attack.Target != null ? attack.Target.gameObject.GetInstanceID() : 0;
		
		mResult += Coding.To62Coding(attack.Template.TemplateID);
		AddReplaceSign(Coding.To62Coding( attack.Template.TemplateID).Length,2);
		mResult += '^';
		
		
		// 把放攻击的攻击者和间接受者添加到集合中...
		if(attack.Caster != null && !mActors.ContainsKey(attack.Caster.gameObject.GetInstanceID()))
		{
			mActors[attack.Caster.gameObject.GetInstanceID()] = 1;
		}
		if(attack.Target != null && !mActors.ContainsKey(attack.Target.gameObject.GetInstanceID()))
		{
			mActors[attack.Target.gameObject.GetInstanceID()] = 1;
		}
	}

	public virtual void Record_StartMove(MovementAgent agent)
	{
		if(!mIsRunning || agent == null)
		{
			return;
		}
		if(T(mTimer) > 119164)
		{
			return;
		}
		if(mIsRecordOver)
		{
			return;
		}
		
		mResult += "5";
		mResult += Coding.To62Coding(T(mTimer));
		AddReplaceSign(Coding.To62Coding( T(mTimer)).Length,3);
		mResult += agent.gameObject.GetInstanceID();
		// Records the room the agent is heading to, taken from its TargetRoom.
		mResult += Coding.To62Coding(agent.TargetRoom.Row);
		mResult += Coding.To62Coding(agent.TargetRoom.Column);
		mResult += '^';
		
		
		if(!mActors.ContainsKey(agent.gameObject.GetInstanceID()))
		{
			mActors[agent.gameObject.GetInstanceID()] = 1;
		}
	}
	public virtual void Record_StartMoveTo(MovementAgent agent, int Row, int Column)
	{
		if(!mIsRunning || agent == null)
		{
			return;
		}
		if(T(mTimer) > 119164)
		{
			return;
		}
		if(mIsRecordOver)
		{
			return;
		}
		
		// Type '9' carries a row and column from the caller instead of the agent's target room.
		mResult += "9";
		mResult += Coding.To62Coding(T(mTimer));
		AddReplaceSign(Coding.To62Coding( T(mTimer)).Length,3);
		mResult += agent.gameObject.GetInstanceID();
		mResult += Coding.To62Coding(Row);
		mResult += Coding.To62Coding(Column);
		mResult += '^';
		
		
		if(!mActors.ContainsKey(agent.gameObject.GetInstanceID()))
		{
			mActors[agent.gameObject.GetInstanceID()] = 1;
		}
	}
	public virtual void Record_StopMove(MovementAgent agent)
	{
		if(!mIsRunning || agent == null)
		{
			return;
		}
		if(T(mTimer) > 119164)
		{
			return;
		}
		if(mIsRecordOver)
		{
			return;
		}
		
		mResult += "6";
		mResult += Coding.To62Coding(T(mTimer));
		AddReplaceSign(Coding.To62Coding( T(mTimer)).Length,3);
		mResult += agent.gameObject.GetInstanceID();
		// Stop entry: the agent's world position, each axis in hundredths and padded to three
		// characters. Example: x = 2.7 is written as 270 in base 62.
		mResult += Coding.To62Coding( (int)(agent.transform.position.x * 100));	
		AddReplaceSign(Coding.To62Coding( (int)(agent.transform.position.x * 100)).Length,3);


		mResult += Coding.To62Coding( (int)(agent.transform.position.y *100));
		AddReplaceSign(Coding.To62Coding( (int)(agent.transform.position.y * 100)).Length,3);
		mResult += Coding.To62Coding( (int)(agent.transform.position.z *100));
		AddReplaceSign(Coding.To62Coding( (int)(agent.transform.position.z * 100)).Length,3);
		mResult += '^';
		
		if(!mActors.ContainsKey(agent.gameObject.GetInstanceID()))
		{
			mActors[agent.gameObject.GetInstanceID()] = 1;
		}
	}
	
	public virtual void Record_Damage(AttackTarget target, float damageValue)
	{
		if(!mIsRunning || target == null)
		{
			return;
		}
		if(T(mTimer) > 119164)
		{
			return;
		}
		if(mIsRecordOver)
		{
			return;
		}
		
		mResult += "7";
		mResult += Coding.To62Coding(T(mTimer));
		AddReplaceSign(Coding.To62Coding( T(mTimer)).Length,3);
		mResult += target.gameObject.GetInstanceID();
		// Damage is truncated to an int before encoding; for example 12.9 is written as 12.
		mResult += Coding.To62Coding((int)damageValue);
		mResult += '^';
		
		if(!mActors.ContainsKey(target.gameObject.GetInstanceID()))
		{
			mActors[target.gameObject.GetInstanceID()] = 1;
		}
	}
	
	public virtual void Record_Death(AttackTarget target, string deathAnim)
	{
		if(!mIsRunning || target == null)
		{
			return;
		}
		if(T(mTimer) > 119164)
		{
			return;
		}
		if(mIsRecordOver)
		{
			return;
		}
		
		mResult += "8";
		mResult += Coding.To62Coding(T(mTimer));
		AddReplaceSign(Coding.To62Coding( T(mTimer)).Length,3);
		mResult += target.gameObject.GetInstanceID();		
		// The animation is stored as its position in mAnimationStr followed by its length in
		// decimal. Example: Death2 sits at index 6 with length 6.
		mResult += Coding.To62Coding(mAnimationStr.IndexOf(deathAnim));
		mResult += deathAnim.Length;
		mResult += '^';
		
		if(!mActors.ContainsKey(target.gameObject.GetInstanceID()))
		{
			mActors[target.gameObject.GetInstanceID()] = 1;
		}
	}
	
	public void Record_SpringAttack(List<AttackTarget> targets)
	{
		if(T(mTimer) > 119164)
		{
			return;
		}
		if(mIsRecordOver)
		{
			return;
		}
		
		mResult += "b";
		// Spring attack entries are dated 300 hundredths earlier, but never earlier than 50.
		// Padding is based on the written time, so the time field takes three characters.
		int springTime = T(mTimer) > 300 ? T(mTimer) - 300 : 50;
		mResult += Coding.To62Coding(springTime);
		AddReplaceSign(Coding.To62Coding(springTime).Length,3);

		// A null target is written as 0; ids follow one another with no separator.
		for(int i = 0; i < targets.Count; i++)
		{
			mResult += targets[i] != null ? targets[i].gameObject.GetInstanceID() : 0;
			if(targets[i] != null && !mActors.ContainsKey(targets[i].gameObject.GetInstanceID()))
			{
				mActors[targets[i].gameObject.GetInstanceID()] = 1;
			}
		}
		mResult += '^';
	}
	
	
	public void RecordHeroSkill(EHeroType heroType, int level)
	{
		if(T(mTimer) > 119164)
		{
			return;
		}
		if(mIsRecordOver)
		{
			return;
		}
		
		mResult += "c";
		mResult += Coding.To62Coding(T(mTimer));
		AddReplaceSign(Coding.To62Coding( T(mTimer)).Length,3);
		// The hero type is padded to one character, so a one-digit code needs no '_'; the level
		// follows in decimal.
		mResult += Coding.To62Coding((int)heroType);
		AddReplaceSign(Coding.To62Coding((int)heroType).Length, 1);
		mResult += level;
		mResult += '^';
	}
	
	
	public void RecordMissileTargets(List<AttackTarget> targets)
	{
		if(T(mTimer) > 119164)
		{
			return;
		}
		if(mIsRecordOver)
		{
			return;
		}
		
		mResult += "d";
		// The written time is 10 hundredths earlier, but the padding uses the length of the
		// unshifted time.
		mResult += Coding.To62Coding(T(mTimer) - 10);
		AddReplaceSign(Coding.To62Coding(T(mTimer)).Length,3);
		for(int i = 0; i < targets.Count; i++)
		{
			mResult += targets[i] != null ? targets[i].gameObject.GetInstanceID() : 0;
			if(targets[i] != null && !mActors.ContainsKey(targets[i].gameObject.GetInstanceID()))
			{
				mActors[targets[i].gameObject.GetInstanceID()] = 1;
			}
		}
		mResult += '^';
	}
	
	// 记录添加Buff
	public void Record_BuffAdd(AttackTarget target, int ID)
	{
		if(T(mTimer) > 119164)
		{
			return;
		}
		if(mIsRecordOver)
		{
			return;
		}
		
		// Buff entry: the target's instance id, then the buff id padded to two characters.
		mResult += "e";
		mResult += Coding.To62Coding(T(mTimer));
		AddReplaceSign(Coding.To62Coding(T(mTimer)).Length,3);
		mResult += target.gameObject.GetInstanceID();
		mResult += Coding.To62Coding(ID);
		AddReplaceSign(Coding.To62Coding(ID).Length,2);
		mResult += '^';
		
		if(!mActors.ContainsKey(target.gameObject.GetInstanceID()))
		{
			mActors[target.gameObject.GetInstanceID()] = 1;
		}
		
	}
	
	public void Record_AddHeroAttackBuff(List<int> attackBuffTemplateID)
	{
		if(T(mTimer) > 119164)
		{
			return;
		}
		if(mIsRecordOver)
		{
			return;
		}
		
		mResult += "f";
		mResult += Coding.To62Coding(T(mTimer));
		AddReplaceSign(Coding.To62Coding(T(mTimer)).Length,3);
		// A value from CommonSettings comes before the buff ids; ids equal to 0 are left out, so
		// the entry holds only the nonzero ones.
		mResult += CommonSettings.ReplayAttackSprite;
		for(int i = 0;i < attackBuffTemplateID.Count; i++)
		{
			if(attackBuffTemplateID[i] != 0)
			{
				mResult += Coding.To62Coding(attackBuffTemplateID[i]);
				AddReplaceSign(Coding.To62Coding(attackBuffTemplateID[i]).Length,2);
			}
		}
		mResult += '^';
		
	}
	
	public void Record_AddHeroDefenceBuff(List<int> defenceBuffTemplateID)
	{
		if(T(mTimer) > 119164)
		{
			return;
		}
		if(mIsRecordOver)
		{
			return;
		}
		
		mResult += "g";
		mResult += Coding.To62Coding(T(mTimer));
		AddReplaceSign(Coding.To62Coding(T(mTimer)).Length,3);
		// Same layout as the 'f' entry, with the defence value from CommonSettings.
		mResult += CommonSettings.ReplayDefenceSprite;
		for(int i = 0;i < defenceBuffTemplateID.Count; i++)
		{
			if(defenceBuffTemplateID[i] != 0)
			{
				mResult += Coding.To62Coding(defenceBuffTemplateID[i]);
				AddReplaceSign(Coding.To62Coding(defenceBuffTemplateID[i]).Length,2);
			}
		}
		mResult += '^';
	}
	
	//========================helper func=========================
	private int T(float t)
	{
		// Seconds to whole hundredths, truncated. Example: 12.345 s becomes 1234.
		return (int)(t * 100);
	}

	/// <summary>
	/// Appends '_' until a field of strLength characters reaches needLength; longer fields are left
	/// as they are. Example: length 1 with need 3 appends two '_'.
	/// </summary>
	private void AddReplaceSign(int strLength,int needLength)
	{
		if(strLength < needLength)
		{
			for(int i = 0; i < needLength - strLength; i++)
			{
				mResult += "_";
			}
		}
	}
	//=============================================================
	bool mIsRecordOver;
	private bool				mIsRunning;
	private float 				mTimer;
	/// <summary>
	/// Only the keys are read, by End, which maps each instance id to an index.
	/// </summary>
	private Dictionary<int, int>	mActors;
	/// <summary>
	/// Holds the entries being built; End replaces it with the encoded record.
	/// </summary>
	private string 				mResult;
	public Dictionary<int, List<AttackTarget>> mSpringTargets;
	private int 				mSpringNum;
	private string  			mAnimationStr = "Death1Death2^";
	private string  			mRecordVersion = "Version:1.1.201517";

}
