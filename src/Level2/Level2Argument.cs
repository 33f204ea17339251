/*
 * Holds one named, indexed argument value together with its DataType and converts between forms.
 * It turns the value into bytes through DataType, the value into text according to its simple
 * type, a type name string into a SimpleType, and a SimpleType into a CLR type name. Value is not
 * checked against DataType when it is set. ValueToString casts it to the type its SimpleType
 * implies, so a mismatch only shows up there as an InvalidArgumentException.
 */
using System;
using TORVIMEX.Core;
using System.Globalization;
using TORVIMEX.Core.Exception;


namespace TORVIMEX.Level2
{
    public class Level2Argument
    {
        private string name;
        private int index;
        private object argValue;
        private DataType dataType;

        public DataType DataType
        {
            get { return dataType; }
            set { dataType = value; }
        }




        /// <summary>
        /// MUST be of type of datatype
        /// </summary>
        /// <param name="value"></param>
        public Object Value 
        { 
            get { return argValue; }
            set { argValue = value; }
        }




        public int Index
        {
            get { return index; }
            set { index = value; }
        }




        public string Name
        {
            get { return name; }
            set { name = value; }
        }


        /// <summary>
        /// The byte encoding is done entirely by DataType's ByteArrayFromValue, given this
        /// argument's type and value.
        /// </summary>
        public byte[] GetByteValue()
        {
            return DataType.ByteArrayFromValue(this.DataType, this.Value);
        }





        public static string ValueToString(object value, DataType dt, CultureInfo info)
		{
			// Builds a throwaway argument with an empty name and index 0 only to reuse the
			// instance conversion.
			return new Level2Argument("", 0, value, dt).ValueToString(info);
		}


		public string ValueToString(CultureInfo info)
		{
			// Dates and times use a fresh format object with fixed patterns, so their result does
			// not depend on info; info applies only to r4 and r8.
			DateTimeFormatInfo dt = new DateTimeFormatInfo();
			string retval = "";
			SimpleType parmTyp = this.DataType.SimpleDataType;

			
			try
			{
				switch(parmTyp)
				{

					case SimpleType.dt_binbase64:
					{
						retval = System.Convert.ToBase64String((byte[])Value);
						break;
					}
					case SimpleType.dt_binhex:
					{
						byte[] input = (byte[])Value;
						int outputLength = input.Length * 2;
						char[] sb = new char[outputLength];

						int sb_ = 0;
						// Even positions take the high nibble and odd positions the low nibble of
						// byte sb_/2, giving two lowercase hex digits per byte; for example, 0x3F
						// becomes '3' then 'f'.
						for (sb_ = 0; sb_ < outputLength; sb_++)
						{
							byte b = 0x00;
							if ((sb_ & 1) == 0)
							{
								b = (byte)(input[sb_ / 2] >> 4);
							}
							else
							{
								b = (byte)(input[sb_ / 2] & 0xF);
							}
							if (b > 9)
							{
								sb[sb_] = (char)((b - 10) + 'a');
							}
							else
							{
								sb[sb_] = (char)('0' + b); 
							}
						}
						retval = new System.Text.StringBuilder().Append(sb).ToString();
						break;
					}
					case SimpleType.dt_ui1:
					{
						// The integer cases unbox to the exact CLR type, so a value boxed as a
						// different integer type fails the cast and is wrapped by the catch below.
						retval = ((byte)Value).ToString("");
                        break;
                    }
					case SimpleType.dt_ui2:
					{
						retval = ((UInt16)Value).ToString("");
						break;
					}
					case SimpleType.dt_ui4:
					{
						retval = ((UInt32)Value).ToString("");
						break;
					}
					case SimpleType.dt_ui8:
					{
						retval = ((UInt64)Value).ToString("");
						break;
					}
					case SimpleType.dt_i1:
					{
						retval = ((sbyte)Value).ToString("");
						break;
					}
					case SimpleType.dt_i2:
					{
						retval = ((Int16)Value).ToString("");
						break;
					}
					case SimpleType.dt_i4:
					{
						retval = ((Int32)Value).ToString("");
                        break;
                    }
					case SimpleType.dt_i8:
					{
						retval = ((Int64)Value).ToString("");
                        break;
                    }
					case SimpleType.dt_int:
					case SimpleType.dt_float:
					case SimpleType.dt_char:
					{
						retval = Value.ToString();
						break;
					}
					case SimpleType.dt_r4:
					{
						// A double is accepted here and narrowed to float before formatting, so
						// digits beyond float precision are lost.
						if(Value.GetType().Equals(typeof(double)))
						{
							retval = ((float)(double)Value).ToString(info);
						}
						else
						{
							retval = ((float)Value).ToString(info);
						}
						break;
					}
					case SimpleType.dt_r8:
					{
						retval = ((double)Value).ToString(info);
						break;
					}
					case SimpleType.dt_string:
					{
						retval = (string)Value;
						break;
					}
					case SimpleType.dt_date:
					{
						// The "d" format uses ShortDatePattern, and the backslashes make '-', 'T'
						// and ':' literal, so each date or time case emits its own fixed layout.
						dt.ShortDatePattern = "yyyy\\-MM\\-dd";
						retval = ((DateTime)Value).ToString("d", dt);
						break;
					}
					case SimpleType.dt_dateTime:
					{
						dt.ShortDatePattern = "yyyy\\-MM\\-dd\\THH\\:mm\\:ss";
						retval = ((DateTime)Value).ToString("d", dt);
						break;
					}
					case SimpleType.dt_time:
					{
						dt.ShortDatePattern = "HH\\:mm\\:ss";
						retval = ((DateTime)Value).ToString("d", dt);
						break;
					}
					case SimpleType.dt_boolean:
					{
						// Booleans are written as 1 or 0, not as true or false.
						retval= ((bool)Value) ? "1" : "0";	
						break;
					}
					case SimpleType.dt_uri:
					{
						retval = Value.ToString();	
						break;
					}
					case SimpleType.dt_uuid:
					{
						retval = (string)Value;
						break;
					}						
					default:
						throw new InvalidArgumentException("System type \""+parmTyp+"\" not supported");
				}
				return retval;

			}
            catch (System.Exception e)
			{
                // Unsupported types from the default branch propagate unchanged; any other
                // failure, such as a failed cast, is wrapped with the original as the inner
                // exception.
                if (e is InvalidArgumentException)
                {
                    throw;
                }

				throw new TORVIMEX.Core.Exception.InvalidArgumentException("couldn't make argValue",e);
			}
		}


		public static SimpleType DataTypeFromString(string dataType)
		{
			// datatypes start with dt_
            // we need to remove this, not needed for check
            if (dataType.StartsWith("dt_") && dataType.Length > 3)
            {
                dataType = dataType.Substring(3);
            }

            // Matching is case-sensitive. Only int, float, char and string also accept a
            // capitalized form, and binbase64 and binhex have no entry, so they throw like any
            // unknown name. A bare "dt_" is not stripped because of the length check, so it also
            // reaches the default.
            switch(dataType)
            {
                case "ui1":
                    return SimpleType.dt_ui1;

                case "ui2":
                    return SimpleType.dt_ui2;

                case "ui4":
                    return SimpleType.dt_ui4;

                case "ui8":
                    return SimpleType.dt_ui8;

                case "i1":
                    return SimpleType.dt_i1;

                case "i2":
                    return SimpleType.dt_i2;

                case "i4":
                    return SimpleType.dt_i4;

                case "i8":
                    return SimpleType.dt_i8;

                case "int":
                case "Int":
                    return SimpleType.dt_int;

                case "r4":
                    return SimpleType.dt_r4;

                case "r8":
                    return SimpleType.dt_r8;

                case "float":
                case "Float":
                    return SimpleType.dt_float;

                case "char":
                case "Char":
                    return SimpleType.dt_char;

                case "string":
                case "String":
                    return SimpleType.dt_string;

                case "date":
                    return SimpleType.dt_date;

                case "dateTime":
                    return SimpleType.dt_dateTime;

                case "time":
                    return SimpleType.dt_time;

                case "boolean":
                    return SimpleType.dt_boolean;

                case "uri":
                    return SimpleType.dt_uri;

                case "uuid":
                    return SimpleType.dt_uuid;

                default:
                    throw new TORVIMEXException("data type argValue was: '"+dataType+"'");
            }
		}



        
		/// <summary>
		/// Maps a SimpleType to a CLR type name. dt_int maps to Int64, date, dateTime and time all
		/// share DateTime, and uuid is carried as a string; binbase64 and binhex have no mapping
		/// and throw.
		/// </summary>
		public static string GetRealSystemTypeFromString(SimpleType dt)
		{
			switch(dt)
			{
				case SimpleType.dt_ui1:
					return "System.Byte";
				case SimpleType.dt_ui2:
					return "System.UInt16";
				case SimpleType.dt_ui4:
					return "System.UInt32";
				case SimpleType.dt_ui8:
					return "System.UInt64";
				case SimpleType.dt_i1:
					return "System.SByte";
				case SimpleType.dt_i2:
					return "System.Int16";
				case SimpleType.dt_i4:
					return "System.Int32";
				case SimpleType.dt_i8:
					return "System.Int64";
				case SimpleType.dt_int:
					return "System.Int64";
				case SimpleType.dt_r4:
					return "System.Single";
				case SimpleType.dt_r8:
					return "System.Double";
				//To avoid precision errors we pass a string that can be parsed
				//on target into type floatx
				case SimpleType.dt_float:
					return "String";
				case SimpleType.dt_char:
					return "System.Char";
				case SimpleType.dt_string:
					return "System.String";
				case SimpleType.dt_date:
					return "System.DateTime";
				case SimpleType.dt_dateTime:
					return "System.DateTime";
				case SimpleType.dt_time:
					return "System.DateTime";
				case SimpleType.dt_boolean:
					return "System.Boolean";
				case SimpleType.dt_uri:
					return "System.Uri";
				case SimpleType.dt_uuid:
					return "System.String";
				default:
					throw new TORVIMEX.Core.Exception.InvalidArgumentException("Data type not found: "+dt);
			}
		}


        /// <summary>
        /// Sets DataType before Value; the setters do no validation, so any object is accepted.
        /// </summary>
        public Level2Argument(string name, int index, Object Value, DataType dataType)
        {
            this.Name = name;
            this.Index = index;
            this.DataType = dataType;
            this.Value = Value;
        }




    }
}
