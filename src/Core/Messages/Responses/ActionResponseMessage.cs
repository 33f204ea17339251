/*
 * Represents the reply to an action call: a service index, an action index and a list of indexed
 * output arguments. makeMessage walks the raw bytes with a small state machine, takes the service
 * index from the shared getServiceIndex helper, and collects each output argument as raw bytes.
 * GetBytes writes the same star-delimited layout back out, so the fields round-trip through both
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TORVIMEX.Core.Exception;
using TORVIMEX.Level1;

namespace TORVIMEX.Core.Messages.Responses
{
	public class ActionResponseMessage : Message
	{
		private int MyActionIndex;
		private int MyServiceIndex;
		private List<Level1Argument> MyOutArgs;

		public int ActionIndex
		{
			get
			{
				return MyActionIndex;
			}
		}
		public List<Level1Argument> OutArgs
		{
			get
			{
				return MyOutArgs;
			}
		}
		public int ServiceIndex
		{
			get
			{
				return MyServiceIndex;
			}
		}

		/// <summary>
		/// Both indices must be zero or greater; outArgs is stored as given, so the caller's list
		/// becomes the message's list.
		/// </summary>
		internal ActionResponseMessage(int serviceIndex, int actionIndex, List<Level1Argument> outArgs)
		{

			if (serviceIndex < 0 || actionIndex < 0)
			{
				throw new InvalidArgumentException("Index must be 0 or positive");
			}
			this.MyServiceIndex = serviceIndex;
			this.MyOutArgs = outArgs;
			this.MyActionIndex = actionIndex;

		}
		/// <summary>
		/// Trace for *A3s1*O0:ab*Z: '*' enters state 1, 'A' moves to 2, '3' is collected, 's' moves
		/// to 4, '1' is skipped, '*' moves to 6, 'O' to 7, '0' is collected, ':' to 8, 'a' and 'b'
		/// are buffered, the next '*' is followed by 'Z' so argument 0 with value ab is stored, and
		/// 'Z' returns action 3 with that argument.
		/// </summary>
		public static IMessage makeMessage(byte[] message)
		{
			try
			{
				int serviceIndex = -1;
				List<Level1Argument> outArgsList = new List<Level1Argument>();

				// service
				getServiceIndex(message, ref serviceIndex);

				StringBuilder outArgsIndexString = new StringBuilder();
				int outArgsIndex = 0;
				List<byte> outArgValue = new List<byte>();


				// mainIndex
				StringBuilder mainIndexString = new StringBuilder();
				int pos = 0;
				for (int i = 0; i < message.Length; i++)
				{
					byte cur = message[i];
					switch (pos)
					{
						case 0: // *
							// A '*' directly followed by 'X' is not taken as the start marker, so
							// the scan keeps looking; a '*' as the last byte still counts.
							if (cur == '*' && ((message.Length > (i + 1) && message[i + 1] != 'X') || (message.Length == (i + 1))))
							{
								pos = 1;
							}
							break;
						case 1: // mainchar
							if (cur != 'A')
							{
								throw new TORVIMEX.Core.Exception.TORVIMEXException(ErrorCodeEnum.MessageStringError, Encoding.UTF8.GetString(message));
							}
							pos = 2;
							break;
						case 2:
							// mainindex
							if ((cur >= '0' && cur <= '9') || (cur >= 'A' && cur <= 'F'))
							{
								mainIndexString.Append((char)cur);
							}
							else
							{
								// check whether any index digit was recieved
								if (mainIndexString.Length < 1)
								{
									throw new TORVIMEX.Core.Exception.TORVIMEXException(ErrorCodeEnum.MessageStringError, Encoding.UTF8.GetString(message));
								}
								if (cur == 's')
								{
									pos = 4;
									break;
								}
								else if (cur == '*')
								{
									pos = 6;
									break;
								}
								else
								{
									throw new TORVIMEX.Core.Exception.TORVIMEXException(ErrorCodeEnum.MessageStringError, Encoding.UTF8.GetString(message));
								}
							}
							break;
						// Service index characters are only checked here, because the value itself
						// came from getServiceIndex; a 'd' is skipped.
						case 4: // serviceIndex
							if (cur < '0' || cur > '9')
							{
								if (cur < 'A' || cur > 'F')
								{
									if (cur == 'd')
									{
										break;
									}
									else if (cur == '*')
									{
										pos = 6;
										break;
									}
									else
									{
										throw new TORVIMEX.Core.Exception.TORVIMEXException(ErrorCodeEnum.MessageStringError, Encoding.UTF8.GetString(message));
									}
								}
							}
							break;

						// After each '*' that follows the header, 'Z' ends the message, 'O' opens
						// an output argument, and any other uppercase letter also ends parsing
						// with what was collected so far.
						case 6: // *
							// end
							if (cur == 'Z')
							{
								return new ActionResponseMessage(serviceIndex, int.Parse(mainIndexString.ToString()), outArgsList);
							}
							else if (cur == 'O')
							{
								pos = 7;
							}
							else
							{
								if (char.IsUpper((char)cur))
								{
									return new ActionResponseMessage(serviceIndex, int.Parse(mainIndexString.ToString()), outArgsList);
								}
								throw new TORVIMEX.Core.Exception.TORVIMEXException(ErrorCodeEnum.MessageStringError, Encoding.UTF8.GetString(message));
							}
							break;
						case 7: // outarg index
							if (cur >= '0' && cur <= '9')
							{
								outArgsIndexString.Append((char)cur);
							}
							else if (cur == ':')
							{
								pos = 8;
							}
							else
							{
								throw new TORVIMEX.Core.Exception.TORVIMEXException(ErrorCodeEnum.MessageStringError);
							}
							break;
						case 8:// outArgValue raw
							// Inside a value, a '*' followed by 'X' or 'T' stays part of the
							// value; only a '*' followed by anything else, or at the very end,
							// closes the argument.
							if (cur == '*' && ((message.Length > (i + 1) && message[i + 1] != 'X' && message[i + 1] != 'T') || (message.Length == (i + 1))))
							{
								outArgsIndex = Int32.Parse(outArgsIndexString.ToString());

								outArgsList.Add(new Level1Argument(outArgsIndex, new TORVIMEXValue(outArgValue.ToArray())));

								// Both buffers are reset so the next *O argument starts empty.
								outArgsIndexString.Remove(0, outArgsIndexString.Length);
								outArgValue.Clear();
								pos = 6;
								break;

							}
							else
							{
								// escape characters are kept in the value.
								outArgValue.Add(cur);
								break;
							}



						default:
							throw new TORVIMEX.Core.Exception.TORVIMEXException(ErrorCodeEnum.MessageStringError, Encoding.UTF8.GetString(message));
					}
				}
				// Reached when the bytes run out without a terminating letter; whatever was parsed
				// is still returned.
				return new ActionResponseMessage(serviceIndex, Int32.Parse(mainIndexString.ToString()), outArgsList);
			}
			catch (System.Exception ex)
			{
				// TORVIMEXExceptions pass through unchanged; any other failure, such as an index
				// int.Parse cannot read, is wrapped as MessageStringError.
				if (ex is TORVIMEXException)
				{
					throw;
				}
				else
				{
					throw new TORVIMEX.Core.Exception.TORVIMEXException(ErrorCodeEnum.MessageStringError, ex.Message);
				}
			}
		}





		/// <summary>
		/// Writes *A&lt;action&gt;s&lt;service&gt;, then one *O&lt;index&gt;:&lt;raw value&gt; per
		/// argument in list order, then *Z; action 3, service 1 and argument 0 with value ab give
		/// *A3s1*O0:ab*Z.
		/// </summary>
		public override byte[] GetBytes(bool sendDefaultIndices)
		{
			List<byte> msg = new List<byte>();

			msg.Add((byte)'*');
			msg.AddRange(Encoding.UTF8.GetBytes("A" + ActionIndex.ToString()));
			msg.AddRange(Encoding.UTF8.GetBytes("s" + MyServiceIndex.ToString()));

			foreach (Level1Argument outarg in MyOutArgs)
			{
				msg.Add((byte)'*');
				msg.Add((byte)'O');
				msg.AddRange(Encoding.UTF8.GetBytes(outarg.Index.ToString() + ":"));
				msg.AddRange(outarg.Value.RawValue);
			}



			msg.Add((byte)'*');
			msg.Add((byte)'Z');
			return msg.ToArray();
		}
	}
}
