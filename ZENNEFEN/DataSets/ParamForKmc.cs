/*
 * Keeps one parameter's value in two linked forms: Value, converted by typeParam, and SValue, its
 * text or node-set form. Once a dgBObjectChg handler is subscribed, setting either property
 * updates the other. The semafor flag stops the two setters from calling each other without end.
 * The BObject handler is asked first, and when it returns false the dgControlChg handler is called
 * with linkedEntity. SendSuccess and SendFail set Success and return a result, and SendFail gives
 * NaN, "NaN" or null depending on the type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Xml.XPath;
using CommonUse;
using PRESENTATION;

namespace ZENNEFEN.DataSets
{
	[System.Serializable ]
  public class ParamForKmc : PRESENTATION.IBObj
  {
	object linkedEntity;
	public event DgBObjectChg dgBObjectChg
	{add{onDgBObjectChg=(DgBObjectChg)Delegate.Combine(onDgBObjectChg,value);}
	remove{onDgBObjectChg=(DgBObjectChg)Delegate.Remove(onDgBObjectChg,value);}}
	public event DgControlChg dgControlChg
	{add{onDgControlChg=(DgControlChg)Delegate.Combine(onDgControlChg,value);}
	remove{onDgControlChg=(DgControlChg)Delegate.Remove(onDgControlChg,value);}}
	PRESENTATION.DgBObjectChg onDgBObjectChg;
	PRESENTATION.DgControlChg onDgControlChg;
	/// <summary>
	/// Only the BObject handler counts here: with none subscribed, the Value and SValue setters
	/// store their value and skip all syncing and notifications.
	/// </summary>
	public bool IsHooked {get {return onDgBObjectChg!=null;}}
	public bool OnDgBObjectChg(string bObjectProp)
	{
		// A true result means the handler dealt with the change, so callers skip the control
		// notification.
		return (onDgBObjectChg!=null)? onDgBObjectChg(this, bObjectProp):  false ;
	}
	private bool _Default =true ;
	public bool Default
	{
		get{return _Default;}
		set
		{
			_Default=value;
			if(!OnDgBObjectChg("Default"))
				if(onDgControlChg!=null)
				{
					onDgControlChg(linkedEntity,Value,"Default");
				}
		}
	}
	/// <summary>
	/// Both constructors start this at -1.
	/// </summary>
	private int _Iteration ;
	public int Iteration
	{
		get{return _Iteration;}
		set
		{
			_Iteration=value;
		}
	}
	private FlagParam _flagParam;
	public FlagParam flagParam
	{
		get{return _flagParam;}
		set
		{
			_flagParam=value;
		}
	}
	private TypeParam _typeParam;
	public TypeParam typeParam
	{
		get{return _typeParam;}
		set
		{
			_typeParam=value;
		}
	}
	private object  _SValue;
	[System.NonSerialized]
	private bool semafor;// для устранения циклических соображений
	[System.NonSerialized]
	public ParamForKmc sat_sp;
	public object SValue
	{
		get
		{
			switch(typeParam)
			{
				case TypeParam.TSingle :
				case TypeParam.TString :
				case TypeParam.TBool :
					// These types read back as text formatted with MyConfig.numberFormatInfo, and
					// TAny reads back as null.
					return Convert.ToString(_SValue,MyConfig.numberFormatInfo) ;
				case TypeParam.TNodeSet :
					return _SValue;
				case TypeParam.TAny :
				default:
					return null ;
			}
		}
		set
		{
			_SValue=value;
			if(!IsHooked)
			{
				return;
			}
			// Any exception raised while updating Value sets Value to DBNull and posts a status
			// message instead of passing the exception on. semafor is cleared after both paths.
			try
			{
				if(OnDgBObjectChg("SValue"))
				{
					
				}
                else if (semafor)
                {
                    // Reached when the Value setter itself assigned SValue, so Value is not set a
                    // second time.
                    return;
                }
				else
				{
					semafor =true ;
					if(_SValue==null)
					{
						Value=null;
					}
					else if(_SValue.ToString() ==CommonUse.MyConfig.varies)						
					{
						// The MyConfig.varies marker goes through as that marker instead of being
						// converted like other text.
						Value=CommonUse.MyConfig.varies;
					}
					else
					{
						Value=value;
					}
					if(onDgControlChg!=null)
					{
						onDgControlChg(linkedEntity,Value,"SValue");
					}
				}
			}
			catch(Exception e)
			{
				Value=Convert.DBNull;
				CtrlUser.Instance.RaiseStatusMessageOccur(String.Format("Ощибка {1}, Не распознается значение <{0}>",value,e.Message));
			}
			semafor =false;
		}
	}
	public bool TestSuccess()
	{
		if(Convert.IsDBNull(Value))						
		{
			return false;
		}
		// A null Value always counts as a failure, whatever the type.
		if(Value==null)
		{
			return false;
		}
		switch(typeParam)
		{
			case TypeParam.TSingle :
				// Text that did not parse as a number stays in Value as a string (see the Value
				// setter); it is a failure, not a FormatException.
				return !(Value is string) && !Single.IsNaN(Convert.ToSingle(Value,MyConfig.numberFormatInfo));
			case TypeParam.TString :
				// For strings, only the text "NaN" counts as a failure, which is what SendFail
				// returns for TString.
				return "NaN"!=Convert.ToString(Value,MyConfig.numberFormatInfo);
			case TypeParam.TBool :
			case TypeParam.TNodeSet :
				return Value!=null;
			case TypeParam.TAny:
			default:
				return false;
		}
	}
	private object _Value;
	public CommonSet сommonSet;
	public object Value
	{
		get
		{
			return _Value;
		}
		set
		{
			_Value=value;
			if(_Value!=null && !Convert.IsDBNull(_Value))
			{
				switch(typeParam)
				{
					case TypeParam.TSingle :
						// An empty string becomes Single.NaN and clears Success through SendFail.
						// Text that does not parse, such as "abc", keeps its string form.
						if(value as string==string.Empty)
						{
							_Value=SendFail();
						}
						else
						{
							float x;
							if(Single.TryParse(value.ToString(),System.Globalization.NumberStyles.Float, MyConfig.numberFormatInfo, out x) )
							{
								_Value = x;
							}
						}
						break;
					case TypeParam.TString :
						_Value=Convert.ToString(value,MyConfig.numberFormatInfo);
						break;
					case TypeParam.TBool :
						// Convert.ToBoolean on text accepts only true/false spellings and throws
						// on anything else. When the call comes from SValue, its catch handles
						// that exception.
						_Value=Convert.ToBoolean(value,MyConfig.numberFormatInfo) ;
						break;
				}
			}
			// The typed conversion above always runs. Syncing back to SValue is skipped when
			// SValue started the change or no handler is subscribed.
			if( semafor || !IsHooked)
			{
				return ;
			}
			semafor =true ;
			if(Convert.IsDBNull(_Value))
			{
				// When Default is false, a DBNull value leaves SValue as it was.
				if(Default)
				{
					SValue="NaN";
				}
			}
			else
			{
				switch(typeParam)
				{
					case TypeParam.TNodeSet :
						// A node-set value that is not an XPathNavigator leaves SValue unchanged.
						XPathNavigator navigator=_Value as XPathNavigator;
						if(navigator!=null)
						{
							SValue=navigator;
						}
						break;
					default: 
						// For example, a TSingle value of 2.5f is sent to SValue as its formatted
						// text. The handler is still called there, but semafor stops it from
						// feeding back into Value.
						SValue=Convert.ToString(_Value,MyConfig.numberFormatInfo);
						break;
				}
			}
			semafor =false;
		}
	}
	/// <summary>
	/// The parameterless constructor leaves linkedEntity null, so control notifications from this
	/// object pass null.
	/// </summary>
	public ParamForKmc()
	{
		сommonSet=new CommonSet() ;
		_typeParam=TypeParam.TSingle ;
		this.Iteration =-1;
	}
	public ParamForKmc(object linkedEntity)
	{
		сommonSet=new CommonSet() ;
		_typeParam=TypeParam.TSingle ;
		this.linkedEntity =linkedEntity;
		this.Iteration =-1;
	}
	private bool _Success;
	public bool Success
	{
		get
		{
			return _Success;
		}
		set
		{
			_Success =value;
		}
	}
	public string Expression
	{
		set{_Expression=value;}
		get{return _Expression;}
	}
	string _Expression;
	public string LastFunc
	{
		set{_LastFunc=value;}
		get{return _LastFunc;}
	}
	string _LastFunc;
	/// <summary>
	/// Returns the current Value; the overload below returns the value it is given instead.
	/// </summary>
	public Object SendSuccess()
	{
		Success=true;
		return Value;
	}
	public Object SendSuccess(Object ReturnValue)
	{
		Success=true;
		return ReturnValue;
	}
	public Object  SendFail()
	{
		Success=false;
		switch (typeParam)
		{
			case TypeParam.TSingle :return Single.NaN ;
			case TypeParam.TString :  return "NaN";
			default : return null;
		}
	}
	/// <summary>
	/// Records the name of the failing function before returning the type's failure value.
	/// </summary>
	public Object SendFail(string LastFunc)
	{
		this.LastFunc =LastFunc;
		return SendFail();
	}
  }

}
