using System;
using System.Collections;
using System.Collections.Generic;
using TORVIMEX.Core.Exception;

namespace TORVIMEX.Core.Helper
{
	/// <summary>
	/// Manages the observers per transport identifier and notifies them.
	/// </summary>
	public class Subject
	{
		private static readonly Object syncob = new Object();

		/// <summary>
		/// This class realize the behaviour of a message subject/server. It manage the Arraylists of all transports.
		/// </summary>
		public Subject()
		{
		}

		/// <summary>Attach an observer to the subject for a specified transport identifier.</summary>
		/// <param name="observer">IObserver</param>
		/// <param name="transportIdentifier">int</param>
		//EXPORTMETHOD
		public void Attach(IObserver observer, int transportIdentifier)
		{
			lock(syncob)
			{
				if(!ObserverArrayLists.Contains(transportIdentifier))
				{
					ObserverArrayLists.Add(transportIdentifier, new ArrayList());
				}

				ArrayList observerList = (ArrayList)ObserverArrayLists[transportIdentifier];

				if(!observerList.Contains(observer))
				{
					observerList.Add(observer);				
				}
			}
		}

		/// <summary>Attach an observer to the subject for all transport identifiers.</summary>
		/// <param name="observer">IObserver</param>
		//EXPORTMETHOD
		public void Attach(IObserver observer)
		{
			lock(syncob)
			{
				if(!ObserverArrayLists.Contains("all"))
				{
					ObserverArrayLists.Add("all", new ArrayList());
				}

				ArrayList observerList = (ArrayList)ObserverArrayLists["all"];

				if(!observerList.Contains(observer))
				{
					observerList.Add(observer);				
				}
			}
		}

		/// <summary>Detach an observer from the subject for a specified transport identifier.</summary>
		/// <param name="observer">IObserver</param>
		/// <param name="transportIdentifier">int</param>
		//EXPORTMETHOD
		public void Detach(IObserver observer, int transportIdentifier)
		{
			lock(syncob)
			{
				if(ObserverArrayLists.Contains(transportIdentifier))
				{
					ArrayList observerList = (ArrayList)ObserverArrayLists[transportIdentifier];

					if(observerList.Contains(observer))
					{
						observerList.Remove(observer);				
					}
				}
			}
		}

		/// <summary>Detach an observer from the subject for all transport identifiers.</summary>
		/// <param name="observer">IObserver</param>
		//EXPORTMETHOD
		public void Detach(IObserver observer)
		{
			lock(syncob)
			{
				if(ObserverArrayLists.Contains("all"))
				{
					ArrayList observerList = (ArrayList)ObserverArrayLists["all"];

					if(observerList.Contains(observer))
					{
						observerList.Remove(observer);				
					}
				}
			}
		}

		/// <summary>Notify all observers.</summary>
		/// <param name="args">array of strings</param> 
		/// <param name="bytes">array of bytes</param>
		/// <param name="transportIdentifier">int</param>
		//EXPORTMETHOD
		public void Notify(string[] args, byte[] bytes, int transportIdentifier)
		{
			lock(syncob)
			{
				ArrayList tmparray = null;
				
				if(!ObserverArrayLists.Contains(transportIdentifier))
				{
					if(!ObserverArrayLists.Contains("all"))
					{
						return;
					}
				}

				if(ObserverArrayLists.Contains(transportIdentifier))
				{
                    foreach (IObserver observer in (ArrayList)ObserverArrayLists[transportIdentifier])
                    {
                        try
                        {
                            observer.Update(args, bytes);
                        }
                        catch (System.Reflection.TargetInvocationException)
                        {
                            if (tmparray == null)
                            {
                                tmparray = new ArrayList();
                            }
                            tmparray.Add(observer);
                        }
                    }
                    if (tmparray != null)
                    {
                        foreach (IObserver o in tmparray)
                        {
                            ((ArrayList)ObserverArrayLists[transportIdentifier]).Remove(o);
                        }
                    }
					tmparray = null;
				}
				if(ObserverArrayLists.Contains("all"))
				{
                    foreach (IObserver observer in (ArrayList)ObserverArrayLists["all"])
                    {
                        try
                        {
                            observer.Update(args, bytes);
                        }
                        catch (System.Reflection.TargetInvocationException )
                        {
                            if (tmparray == null)
                            {
                                tmparray = new ArrayList();
                            }
                            tmparray.Add(observer);
                        }
                    }
                    if (tmparray != null)
                    {
                        foreach (IObserver o in tmparray)
                        {
                            ((ArrayList)ObserverArrayLists["all"]).Remove(o);
                        }
                    }
					return;
				}
			}
		}

		
		/// <summary>
		/// All registered Observers for event feedback.
		/// </summary>
		private static Hashtable ObserverArrayLists = new Hashtable();
	}
	}
