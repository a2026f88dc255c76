/*
 * Loads the list of pages, the result dates and the results from a server over HTTP, keeps the
 * results in a cache keyed by type and date, and announces changes through MessagingService
 * messages. Startup runs as a chain: ExecuteLoadAllPageAsync calls ExecuteLoadDateAsync, which
 * calls ExecuteLoadResultAsync, which sends "ShowHome" and starts the status poll. The
 * constructor's subscriptions send "UpdateResult" to the past-result load and "UpdateResultLive"
 * to the reload, and both first store the requested type in RefreshResultType. IsBusy lets only
 * one of the first, past and reload fetches run at a time, and a call made while one is running
 * returns false. ScheduleCheckStatus re-arms itself while the app is in the foreground and the
 * ResID setting is unchanged, and it reloads today's results during a live window.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using My4DApp.Models;
using My4DApp.ViewModels;
using My4DApp.Controls;
using My4DApp.Helper;
using My4DApp.Interface;
using System.Net.Http;
using Newtonsoft.Json;
using My4DApp.Views.ResultPanel;
using FormsToolkit;
using System.Collections.Generic;

namespace My4DApp.Views.Main
{
    public class MainViewModel : ViewModelBase
    {
			#region Constructor
			public bool StartTimer = false;
			public bool IsDraw { get; set; } = true;
			public TimeSpan start { get; set; } = new TimeSpan(10, 00, 0);
			public TimeSpan end { get; set; } = new TimeSpan(12, 00, 0);
			public string RefreshResultType { get; set; } = "";

			/// <summary>
			/// Result cache: the outer key is the result type and the inner key is the date string
			/// exactly as the server returns it. The first and past loads only add entries. The
			/// reload overwrites the entry for a date that is already cached.
			/// </summary>
			public Dictionary<string, Dictionary<string, ObservableCollection<Results>>> latest_dictResults = new Dictionary<string, Dictionary<string, ObservableCollection<Results>>>();

			public MainViewModel(INavigation n) : base(n)
			{
				// Unsubscribing before subscribing keeps a second construction from adding a
				// second handler for the same message.
				MessagingService.Current.Unsubscribe<RefreshInfo>("UpdateResult");
				MessagingService.Current.Subscribe<RefreshInfo>("UpdateResult", async (s, refreshInfo) =>
				{
					// This is stored before the load because ExecuteLoadPastResultAsync reads
					// RefreshResultType to choose the cache type and the "RefreshResult_" message
					// name.
					RefreshResultType = refreshInfo.Type;

					await ExecuteLoadPastResultAsync(refreshInfo.date);
				});


				MessagingService.Current.Unsubscribe<RefreshInfo>("UpdateResultLive");
				MessagingService.Current.Subscribe<RefreshInfo>("UpdateResultLive", async (s, refreshInfo) =>
				{
					RefreshResultType = refreshInfo.Type;

					await ExecuteReLoadResultAsync(refreshInfo.date);
				});

				MessagingService.Current.Unsubscribe("StartTimer");
				// Each "StartTimer" message starts a new ScheduleCheckStatus chain, so repeated
				// messages leave several chains running side by side.
				MessagingService.Current.Subscribe("StartTimer", async (s) =>
				{
					ScheduleCheckStatus();

				});

			}
			#endregion


			#region Declaration

			public DateTime dtResult { get; set; }
			public string ResultType { get; set; }
			public int CurrentPage { get; set; }

			private string resultDate = "";

			private ObservableCollection<ResultDate> _AllDates = new ObservableCollection<ResultDate>();

			private ObservableCollection<PagesDetail> _AllPages = new ObservableCollection<PagesDetail>();

			private ObservableCollection<LiveDate> _NextLiveDates = new ObservableCollection<LiveDate>();
			/// <summary>
			/// Delay in seconds before each ScheduleCheckStatus timer fires.
			/// </summary>
			public double TimeSpanSeconds = 30;



			public string BackgroundColor { get; set; }
			public string ResultTitle { get; set; }

			public string TitleColor { get; set; }


			public ObservableCollection<ResultDate> AllDates
			{
				get
				{
					return _AllDates;
				}
				set
				{
					SetProperty(ref _AllDates, value);
				}
			}

			public ObservableCollection<PagesDetail> AllPages
			{
				get
				{
					return _AllPages;
				}
				set
				{
					SetProperty(ref _AllPages, value);
				}
			}


			public ObservableCollection<LiveDate> NextLiveDates
			{
				get
				{
					return _NextLiveDates;
				}
				set
				{
					SetProperty(ref _NextLiveDates, value);
				}
			}

			private ObservableCollection<GameSelections> _GamePairs;
			public ObservableCollection<GameSelections> GamePairs
			{
				get
				{
					return _GamePairs;
				}
				set
				{
					SetProperty(ref _GamePairs, value);

				}
			}

			private string mSelectedDate = "";
			public string SelectedDate
			{
				get
				{
					return mSelectedDate;
				}
				set
				{
					SetProperty(ref mSelectedDate, value);
				}
			}

			private ThisResultData _CurrentData;
			public ThisResultData CurrentData
			{
				get
				{
					return _CurrentData;
				}
				set
				{
					SetProperty(ref _CurrentData, value);
				}
			}

			/// <summary>
			/// Returns null for an empty list. Otherwise it fills the header from the current
			/// ResultDate, colours and title, and takes the logo and run number from the first
			/// item. Each item whose value_type is its type plus a suffix goes to a field, with
			/// index n going to field n+1: for a type T, "T_s[3]" fills s4 and "T_c[9]" fills c10.
			/// Items with any other value_type are ignored, and a later duplicate overwrites an
			/// earlier one.
			/// </summary>
			public ThisResultData CreateData(ObservableCollection<Results> tResult)
			{
				if (tResult.Count == 0)
				{
					return null;
				}

				ThisResultData _data = new ThisResultData();


				_data.ResultDate = ResultDate;

				_data.Background = BackgroundColor;
				_data.Title = ResultTitle;
				_data.TitleColor = TitleColor;


				_data.Logo = tResult[0].type + ".png";

				// ResultDate must parse, or DateTime.Parse throws. For example, "2024-03-05
				// 00:00:00" gives the day name for Tuesday in the current culture.
				_data.ResultDay = DateTime.Parse(ResultDate).ToString("dddd");

				_data.ResultNo = tResult[0].run_no;


				foreach (Results tResultItem in tResult)
				{
					if (tResultItem.value_type == tResultItem.type + "_t[0]")
						_data.t1 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_t[1]")
						_data.t2 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_t[2]")
						_data.t3 = tResultItem.value;


					if (tResultItem.value_type == tResultItem.type + "_s[0]")
						_data.s1 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_s[1]")
						_data.s2 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_s[2]")
						_data.s3 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_s[3]")
						_data.s4 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_s[4]")
						_data.s5 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_s[5]")
						_data.s6 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_s[6]")
						_data.s7 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_s[7]")
						_data.s8 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_s[8]")
						_data.s9 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_s[9]")
						_data.s10 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_s[10]")
						_data.s11 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_s[11]")
						_data.s12 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_s[12]")
						_data.s13 = tResultItem.value;


					if (tResultItem.value_type == tResultItem.type + "_c[0]")
						_data.c1 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_c[1]")
						_data.c2 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_c[2]")
						_data.c3 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_c[3]")
						_data.c4 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_c[4]")
						_data.c5 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_c[5]")
						_data.c6 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_c[6]")
						_data.c7 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_c[7]")
						_data.c8 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_c[8]")
						_data.c9 = tResultItem.value;

					if (tResultItem.value_type == tResultItem.type + "_c[9]")
						_data.c10 = tResultItem.value;
				}

				return _data;
			}

			public void SetupSelection()
			{
				ObservableCollection<GameSelections> pairs = new ObservableCollection<GameSelections>();
				GameSelections pair = null;

				// Pages are paired in order: an even index starts a new pair with Item1, and the
				// next odd index fills Item2 and adds the pair. For example, 4 pages give the
				// pairs (0,1) and (2,3).
				for (int i = 0; i < AllPages.Count; i++)
				{
					// Index 0 is handled the same way as any other even index.
					if (i == 0)
					{
						pair = new GameSelections();
						pair.Item1 = new GameInfo { type = AllPages[i].type, name = AllPages[i].name, ImageURL = AllPages[i].logo, IsVisible = true };
					}
					else
					{
						if (i % 2 == 0)
						{
							pair = new GameSelections();
							pair.Item1 = new GameInfo { type = AllPages[i].type, name = AllPages[i].name, ImageURL = AllPages[i].logo, IsVisible = true };
						}
						else if (i % 2 == 1)
						{
							pair.Item2 = new GameInfo { type = AllPages[i].type, name = AllPages[i].name, ImageURL = AllPages[i].logo, IsVisible = true };
							pairs.Add(pair);
						}
					}
				}

				// With an odd count the last pair has only Item1 set and is added here, e.g. 5
				// pages give 3 pairs; with no pages pair stays null, so nothing is added.
				if (AllPages.Count % 2 != 0)
				{
					pairs.Add(pair);
				}

				GamePairs = pairs;
			}

			public string ResultDate
			{
				get
				{
					return resultDate;
				}
				set
				{
					SetProperty(ref resultDate, value);
				}
			}

			/// <summary>
			/// Returns the first date key enumerated for ResultType. Any failure gives "": a type
			/// that is not cached, a null ResultType, or an empty inner dictionary, where Current
			/// is null and ToString throws.
			/// </summary>
			public string ResultDateLatest
			{
				get
				{
					try
					{
						var enumerator = latest_dictResults[this.ResultType].Keys.GetEnumerator();
						enumerator.MoveNext();
						return enumerator.Current.ToString();
					}
					catch (Exception ex)
					{
						return "";
					}
				}
			}

			#endregion
			#region LoadAllPage method
			private ICommand loadAllPageCommand;
			public ICommand LoadAllPage
			{
				get
				{
					return loadAllPageCommand ?? (loadAllPageCommand = new Command(async (d) =>
					{
						await ExecuteLoadAllPageAsync();
					}));
				}
			}

			/// <summary>
			/// Fetches "all_pages", replaces AllPages, and only on a success status goes on to load
			/// the dates. A non-success status returns true with nothing changed. Only an exception
			/// during the request or the parsing returns false.
			/// </summary>
			public async Task<bool> ExecuteLoadAllPageAsync()
			{
				try
				{
					using HttpClient client = new HttpClient(new HttpClientHandler());
					// The limit is 256000 bytes. A larger response makes the request throw, and
					// the inner catch turns that into false.
					client.MaxResponseContentBufferSize = 256000;
					await Task.Delay(200);
					Uri uri = new Uri(string.Format(Settings.Current.ServerURL + "all_pages", string.Empty));
					try
					{
						var response = await client.GetAsync(uri);
						if (response.IsSuccessStatusCode)
						{
							string content = await response.Content.ReadAsStringAsync();
							AllPagesData allpages = JsonConvert.DeserializeObject<AllPagesData>(content);
							AllPages = allpages.all_pages;
							await ExecuteLoadDateAsync();
						}
					}

					catch (Exception ex)
					{
						return false;
					}
					return true;
				}
				catch
				{
				}
				return true;
			}
			#endregion
			#region LoadDate method
			private ICommand loadDateCommand;
			public ICommand LoadDate
			{
				get
				{
					return loadDateCommand ?? (loadDateCommand = new Command(async (d) =>
					{
						await ExecuteLoadDateAsync();
					}));
				}
			}


			/// <summary>
			/// Fetches "dates", replaces AllDates and NextLiveDates, and then loads the latest
			/// results with an empty date. It returns true or false under the same rules as
			/// ExecuteLoadAllPageAsync.
			/// </summary>
			public async Task<bool> ExecuteLoadDateAsync()
			{
				try
				{
					using HttpClient client = new HttpClient(new HttpClientHandler());
					client.MaxResponseContentBufferSize = 256000;
					await Task.Delay(200);


					Uri uri = new Uri(string.Format(Settings.Current.ServerURL + "dates", string.Empty));


					try
					{
						var response = await client.GetAsync(uri);
						if (response.IsSuccessStatusCode)
						{
							string content = await response.Content.ReadAsStringAsync();
							ResultDateResponse res = JsonConvert.DeserializeObject<ResultDateResponse>(content);

							AllDates = res.dates;
							NextLiveDates = res.next_live_dates;
							// The empty date gives the query "result?date= 00:00:00". It also
							// clears ResultDate, because ExecuteLoadResultAsync assigns its
							// argument before anything else.
							await ExecuteLoadResultAsync("");
						}
					}

					catch (Exception ex)
					{
						return false;
					}
					return true;
				}
				catch
				{
				}
				return true;
			}
			#endregion

			#region LoadResult method
			private ICommand loadResultCommand;
			public ICommand LoadResultAd
			{
				get
				{
					return loadResultCommand ?? (loadResultCommand = new Command(async (d) =>
					{
						await ExecuteLoadResultAsync((string)d);
					}));
				}
			}


			/// <summary>
			/// ResultDate is assigned before the busy check, so a call rejected as busy still
			/// changes it. On a success status the results are merged into the cache, "ShowHome" is
			/// sent with this view model, and another status poll chain starts.
			/// </summary>
			public async Task<bool> ExecuteLoadResultAsync(string Date)
			{
				ResultDate = Date;
				if (IsBusy)
					return false;
				try
				{
					IsBusy = true;

					using HttpClient client = new HttpClient(new HttpClientHandler());
					client.MaxResponseContentBufferSize = 256000;
					await Task.Delay(200);


					// The date and " 00:00:00" are joined with a space, and Uri escapes the space
					// in the query.
					Uri uri = new Uri(string.Format(Settings.Current.ServerURL + "result?date=" + Date + " 00:00:00", string.Empty));

					try
					{

						var response = await client.GetAsync(uri);
						if (response.IsSuccessStatusCode)
						{
							string content = await response.Content.ReadAsStringAsync();
							var resultGroup = JsonConvert.DeserializeObject<ResultsResponse>(content).result;

							foreach (var item in resultGroup)
							{
								// Only a type that is not cached yet is stored. Results for a type
								// that is already cached are ignored here, unlike in
								// ExecuteReLoadResultAsync.
								if (!latest_dictResults.ContainsKey(item.type))
								{
									latest_dictResults.Add(item.type, new Dictionary<string, ObservableCollection<Results>>());
									if (item.date != null)
									{
										latest_dictResults[item.type].Add(item.date, item.result);
									}
								}
							}


							MessagingService.Current.SendMessage<MainViewModel>("ShowHome", this);
							ScheduleCheckStatus();
						}
					}

					catch (Exception ex)
					{
						return false;
					}
					return true;
				}
				catch (Exception ex)
				{
				}
				finally
				{
					IsBusy = false;

					foreach (var live in NextLiveDates)
					{
						if (DateTime.Parse(live.start).Ticks < DateTime.Now.Ticks)
						{
							if (DateTime.Parse(live.end).Ticks > DateTime.Now.Ticks)
							{
								break;
							}
						}
					}
				}
				return true;
			}
			#endregion


			#region LoadPastResult method
			private ICommand loadPastResultCommand;
			public ICommand LoadPastResultAd
			{
				get
				{
					return loadPastResultCommand ?? (loadPastResultCommand = new Command(async (d) =>
					{
						await ExecuteLoadPastResultAsync((string)d);
					}));
				}
			}

			/// <summary>
			/// On a cache hit for (RefreshResultType, Date), this sends
			/// "RefreshResult_&lt;type&gt;" at once, with no request, even while busy. Date must
			/// match the server's date string exactly to hit the cache. On a miss it fetches
			/// "pastresult" and merges the results into the cache.
			/// </summary>
			public async Task<bool> ExecuteLoadPastResultAsync(string Date)
			{
				if (latest_dictResults.ContainsKey(RefreshResultType))
				{
					if (latest_dictResults[RefreshResultType].ContainsKey(Date))
					{
						MessagingService.Current.SendMessage("RefreshResult_" + RefreshResultType, new RefreshInfo()
						{
							date = Date,
							Type = RefreshResultType
						});

						return true;
					}
				}

				if (IsBusy)
					return false;

				try
				{
					IsBusy = true;

					using HttpClient client = new HttpClient(new HttpClientHandler());
					client.MaxResponseContentBufferSize = 256000;
					await Task.Delay(200);
					Uri uri = new Uri(string.Format(Settings.Current.ServerURL + "pastresult?date=" + Date, string.Empty));

					try
					{
						var response = await client.GetAsync(uri);
						if (response.IsSuccessStatusCode)
						{
							string content = await response.Content.ReadAsStringAsync();
							var pastResults = JsonConvert.DeserializeObject<ResultsResponse>(content);

							bool IsUpdated = false;
							// A type seen for the first time is cached but never sets IsUpdated.
							// An alert can therefore follow even when results for that type
							// arrived.
							foreach (var item in pastResults.result)
							{
								if (!latest_dictResults.ContainsKey(item.type))
								{
									latest_dictResults.Add(item.type, new Dictionary<string, ObservableCollection<Results>>());
									// A new type is cached without the empty check used for
									// existing types below.
									if (item.date != null)
									{
										latest_dictResults[item.type].Add(item.date,item.result);
									}
								}
								else
								{

									if (item.date != null)
									{
										// For a known type, only a date not yet cached with a
										// non-empty list is added. A cached date is never replaced
										// here.
										if (!latest_dictResults[item.type].ContainsKey(item.date))
										{
											if (item.result != null)
											{
												if (item.result.Count > 0)
												{
													latest_dictResults[item.type].Add(item.date, item.result);

													// The refresh message is sent only for the type that
													// was asked for, and it always carries the requested
													// Date, not item.date.
													if(RefreshResultType == item.type)
													{
														IsUpdated = true;
														MessagingService.Current.SendMessage("RefreshResult_" + RefreshResultType, new RefreshInfo()
														{
															date = Date,
															Type = RefreshResultType
														});
													}
												}
											}

										}
									}



								}
							}

							// The "No Result" alert goes out only after a success status in which
							// no entry for RefreshResultType was added. A failed status sends
							// neither a refresh nor an alert.
							if (!IsUpdated) {
								MessagingService.Current.SendMessage("Message", new MessagingServiceAlert
								{
									Title = "No Result",
									Message = "No Result on " + Date,
									Cancel = "OK"
								});
							}

						}
					}

					catch (Exception ex)
					{
						return false;
					}
					return true;
				}
				catch (Exception ex)
				{
				}
				finally
				{
					IsBusy = false;
				}
				return true;
			}
			#endregion

			#region ReLoadResult method
			private ICommand loadReloadResultCommand;
			public ICommand ReLoadResultAd
			{
				get
				{
					return loadReloadResultCommand ?? (loadReloadResultCommand = new Command(async (d) =>
					{
						await ExecuteReLoadResultAsync((string)d);
					}));
				}
			}


			/// <summary>
			/// Unlike the first load, this overwrites a cached type and date with the new list, so
			/// repeated live fetches replace older values. Afterwards every page whose section_type
			/// is "result" gets a "RefreshResult_&lt;type&gt;" message, whether or not its data
			/// changed.
			/// </summary>
			public async Task<bool> ExecuteReLoadResultAsync(string Date)
			{
				if (IsBusy)
					return false;

				try
				{
					IsBusy = true;
					using HttpClient client = new HttpClient(new HttpClientHandler());
					client.MaxResponseContentBufferSize = 256000;
					await Task.Delay(200);
					// The new GUID gives each request a distinct URL, so an HTTP cache keyed by
					// URL cannot serve an earlier response for the same date.
					Uri uri = new Uri(string.Format(Settings.Current.ServerURL + "result?date=" + Date + "&guid=" + Guid.NewGuid().ToString(), string.Empty));

					try
					{
						var response = await client.GetAsync(uri);
						if (response.IsSuccessStatusCode)
						{
							string content = await response.Content.ReadAsStringAsync();
							var resultGroup = JsonConvert.DeserializeObject<ResultsResponse>(content).result;

							foreach (var item in resultGroup)
							{
								if (!latest_dictResults.ContainsKey(item.type))
								{
									latest_dictResults.Add(item.type, new Dictionary<string, ObservableCollection<Results>>());
									if (item.date != null)
									{
										latest_dictResults[item.type].Add(item.date, item.result);
									}
								}
								else if (item.date != null)
								{
									latest_dictResults[item.type][item.date] = item.result;
								}
							}

							foreach (PagesDetail page in AllPages)
							{
								if (page.section_type == "result")
								{
									MessagingService.Current.SendMessage("RefreshResult_" + page.type, new RefreshInfo()
									{
										date = Date,
										Type = page.type
									});
								}
							}
						}
					}
					catch (Exception ex)
					{
						return false;
					}
					return true;

				}
				catch (Exception ex)
				{
				}
				finally
				{
					IsBusy = false;
				}
				return true;
			}
			#endregion

			#region tmrGetResult method
			/// <summary>
			/// The 10-second timer repeats without end, because the callback always returns true.
			/// Each tick runs the reload with the current ResultDate. The command does not await
			/// its task, so the try only catches errors thrown while starting it.
			/// </summary>
			public void tmrGetResult()
			{
				StartTimer = true;

				Device.StartTimer(TimeSpan.FromSeconds(10), () =>
				{

					try
					{

						ReLoadResultAd.Execute(ResultDate);
						return true;

					}
					catch (Exception ex)
					{
						return true;
					}



				});
			}
			#endregion

			#region tmrCheckStatus method
			/// <summary>
			/// ResID is captured when the timer is scheduled. If the ResID setting has changed by
			/// the time the timer fires, the chain stops. Each timer fires once, and the next one
			/// is armed from inside the callback.
			/// </summary>
			public void ScheduleCheckStatus()
			{
				var resID = Settings.Current.ResID;

				Device.StartTimer(TimeSpan.FromSeconds(TimeSpanSeconds), () =>
				{
					if (resID != Settings.Current.ResID)
					{
						return false;
					}

					// The work is posted to the main thread, where NextLiveDates is read and the
					// reload command runs.
					Task.Factory.StartNew(async () =>
					{

						Device.BeginInvokeOnMainThread(async () =>
						{
							foreach (LiveDate live in NextLiveDates)
							{
								// A live window is open when start < now < end. Only the first
								// open window triggers a reload, because of the break.
								if (DateTime.Parse(live.start).Ticks < DateTime.Now.Ticks)
								{
									if (DateTime.Parse(live.end).Ticks > DateTime.Now.Ticks)
									{
										//live
										string strDay = DateTime.Now.Day.ToString().PadLeft(2, '0');
										string strMonth = DateTime.Now.Month.ToString().PadLeft(2, '0');
										// The four-digit year is not changed by PadLeft(2). For
										// example, 5 March 2024 gives "2024-03-05 00:00:00", the
										// same form that "OKDate" builds.
										string strYear = DateTime.Now.Year.ToString().PadLeft(2, '0');

										var new_date = strYear + "-" + strMonth + "-" + strDay + " 00:00:00";
										ReLoadResultAd.Execute(new_date);

										break;
									}
								}

							}


							// Re-arming only in the foreground makes the poll repeat every
							// TimeSpanSeconds while the app is visible. Once it is in the
							// background the chain ends, until the next "StartTimer" message or
							// successful first load.
							if (Settings.Current.IsForeground)
							{
								ScheduleCheckStatus();
							}

						});
					});
					// Returning false stops this timer, so the only repetition comes from the
					// ScheduleCheckStatus call above.
					return false;
				});
			}
			#endregion

			#region CommandItemTap method
			private ICommand cmdItemTap;
			public ICommand CommandItemTap
			{
				get
				{
					return cmdItemTap ?? (cmdItemTap = new Command(async (object p) => await ExecuteItemTap(p as string)));
				}
			}
			/// <summary>
			/// A null id does nothing and returns true. "Next" and "Previous" have no action.
			/// "Date" opens the PickDate modal bound to this view model, and "OKDate" closes it
			/// after the load.
			/// </summary>
			public async Task<bool> ExecuteItemTap(string id)
			{
				if (id == null)
				{
					return true;
				}
				switch (id)
				{
					case "Next":
						break;
					case "Previous":
						break;
					case "OKDate":

						// Built in the form the server returns, so 5 March 2024 gives
						// "2024-03-05 00:00:00"; that string becomes the cache key.
						this.ResultDate = DateTime.Parse(SelectedDate).ToString("yyyy-MM-dd") + " 00:00:00";
						// The cache lookup uses RefreshResultType as the last "UpdateResult" or
						// "UpdateResultLive" message left it. This method does not set it.
						// SelectedDate must parse, or DateTime.Parse throws before the modal is
						// popped.
						await ExecuteLoadPastResultAsync(this.ResultDate);

						await Application.Current.MainPage.Navigation.PopModalAsync();
						break;
					case "Date":
						await Application.Current.MainPage.Navigation.PushModalAsync(new ResultNavigationPage(new PickDate(this)));
						break;
				}
				return true;
			}
			#endregion

			#region CommandItemSectionTap method
			private ICommand cmdItemSectionTap;
			public ICommand CommandItemSectionTap
			{
				get
				{
					return cmdItemSectionTap ?? (cmdItemSectionTap = new Command(async (object p) => await ExecuteItemSectionTap(p as string)));
				}
			}
			/// <summary>
			/// Finds the first page whose type matches id and sends "SelectTab" with its order plus
			/// one: order "0" selects tab 1. order must be integer text, or int.Parse throws. The
			/// method always returns false.
			/// </summary>
			public async Task<bool> ExecuteItemSectionTap(string id)
			{
				foreach (PagesDetail page in AllPages)
				{
					if (page.type == id)
					{
						MessagingService.Current.SendMessage("SelectTab", int.Parse(page.order) + 1);
						break;
					}

				}
				return false;
			}
			#endregion


		}
}
