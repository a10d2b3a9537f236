using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using JaldaZo.FenviNex.Sage.Models.TenderWindow;
using JaldaZo.FenviNex.Sage.Utilities;
using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Models;

namespace JaldaZo.FenviNex.Sage.Helpers
{
	/// <summary>
	/// Gestor de perfiles de ventana de cobro.
	///
	/// Modelo de asignación:
	///   workstation → perfil → catálogo + tipos activos
	/// El catálogo (TenderID/Nombre/Icono) siempre se sincroniza con los nombres de cobro de Sage.
	///
	/// Los perfiles se guardan como JSON
	///     { "Profiles": [ { Tenders:[ { TenderID, TenderType, Name, IconKey, Active } ], ... } ],
	///       "Workstations": [ { WorkstationID, ProfileName } ] }.
	/// </summary>
	public class TenderWindowProfileHelper
	{
		public const string SettingsKey2 = "TenderWindowSettings"; // clave nueva (formato perfiles)
		public const string GenericIconKey = "generico.png";

		private readonly ISmartApp smartApp;

		public TenderWindowProfileHelper(ISmartApp smartApp)
		{
			this.smartApp = smartApp ?? throw new ArgumentNullException(nameof(smartApp));
		}

		private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
		{
			DefaultValueHandling = DefaultValueHandling.Include,
			NullValueHandling = NullValueHandling.Include
		};

		// ------------------------------------------------------------------
		// RUTA DE CACHÉ LOCAL
		// ------------------------------------------------------------------

		/// <summary>Ruta del fichero JSON de caché local (junto al ensamblado).</summary>
		public static string OfflineSettingsFile
		{
			get
			{
				string dir = System.IO.Path.GetDirectoryName(
					System.Reflection.Assembly.GetExecutingAssembly().Location) ?? string.Empty;
				return System.IO.Path.Combine(dir, "TenderWindowSettings.json");
			}
		}

		/// <summary>
		/// Carga el catálogo de tipos de cobro desde Sage: un elemento por TenderID,
		/// con el nombre resuelto y el tipo según la forma de pago (-1 si no se conoce).
		/// </summary>
		public List<TenderWindowTenderItem> LoadCatalogFromSage(bool activeByDefault = false)
		{
			var result = new List<TenderWindowTenderItem>();

			List<TenderName> tenders;
			try
			{
				tenders = new SQL(smartApp).GetTenderNames() ?? new List<TenderName>();
			}
			catch
			{
				return result;
			}

			if (tenders.Count == 0)
				return result;

			var tenderTypes = ReadTenderTypesCache();
			var seenIds = new HashSet<int>();

			foreach (var tn in tenders)
			{
				if (tn == null || tn.TenderID <= 0 || !seenIds.Add(tn.TenderID))
					continue;

				string name = ResolveCatalogName(tenders, tn.TenderID);
				if (string.IsNullOrWhiteSpace(name))
					name = tn.TenderID.ToString();

				tenderTypes.TryGetValue(tn.TenderID, out var tenderType);
				tenderType = tenderTypes.ContainsKey(tn.TenderID) ? tenderType : -1;

				result.Add(new TenderWindowTenderItem
				{
					TenderID = tn.TenderID,
					TenderType = tenderType,
					Name = name,
					IconKey = ResolveIconKey(name, tenderType),
					Active = activeByDefault
				});
			}

			return result
				.OrderBy(t => t.TenderID)
				.ToList();
		}

		// ------------------------------------------------------------------
		// SINCRONIZACIÓN de un perfil con Sage (nombres e iconos)
		// ------------------------------------------------------------------

		/// <summary>
		/// Sincroniza los tipos de cobro del perfil con el catálogo de Sage (nombre e icono por TenderID).
		/// El estado Active se preserva.
		/// </summary>
		public void SynchronizeTendersWithSage(TenderWindowProfile profile)
		{
			SynchronizeCatalog(profile);
		}

		/// <summary>
		/// Aplica un catálogo completo manteniendo el estado Active cuando el TenderID coincide.
		/// Las altas nuevas quedan inactivas salvo que su nombre coincida con uno activo del perfil.
		/// </summary>
		public static void ApplyCatalogPreservingActive(
			TenderWindowProfile profile,
			IList<TenderWindowTenderItem> catalog)
		{
			if (profile == null || catalog == null || catalog.Count == 0)
				return;

			var byId = catalog
				.Where(t => t != null && t.TenderID > 0)
				.GroupBy(t => t.TenderID)
				.Select(g => g.First())
				.ToDictionary(t => t.TenderID);

			var activeNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			if (profile.Tenders != null)
			{
				foreach (var old in profile.Tenders.Where(t => t != null && t.Active))
				{
					if (!string.IsNullOrWhiteSpace(old.Name))
						activeNames.Add(old.Name.Trim());
				}
			}

			// Preservar el ORDEN guardado en el perfil en vez de re-ordenar por TenderID:
			// añadir un tipo nuevo no debe reorganizar la lista que el cajero ya configuró.
			var newTenders = new List<TenderWindowTenderItem>();
			var added = new HashSet<int>();
			if (profile.Tenders != null)
			{
				foreach (var old in profile.Tenders)
				{
					if (old == null || old.TenderID <= 0 || !added.Add(old.TenderID))
						continue;
					if (byId.TryGetValue(old.TenderID, out var fromCatalog))
					{
						// Nombre, icono y tipo vienen del catálogo; el perfil solo aporta Active.
						newTenders.Add(new TenderWindowTenderItem
						{
							TenderID = fromCatalog.TenderID,
							TenderType = fromCatalog.TenderType,
							Name = fromCatalog.Name,
							IconKey = fromCatalog.IconKey,
							Active = old.Active
						});
					}
					else
					{
						newTenders.Add(new TenderWindowTenderItem
						{
							TenderID = old.TenderID,
							TenderType = old.TenderType,
							Name = old.Name,
							IconKey = string.IsNullOrWhiteSpace(old.IconKey)
								? ResolveIconKey(old.Name, old.TenderType)
								: old.IconKey,
							Active = old.Active
						});
					}
				}
			}

			foreach (var item in catalog
				.Where(x => x != null && x.TenderID > 0)
				.OrderBy(x => x.TenderID))
			{
				if (!added.Add(item.TenderID))
					continue;

				bool active = !string.IsNullOrWhiteSpace(item.Name) && activeNames.Contains(item.Name.Trim());
				newTenders.Add(new TenderWindowTenderItem
				{
					TenderID = item.TenderID,
					TenderType = item.TenderType,
					Name = item.Name,
					IconKey = item.IconKey,
					Active = active
				});
			}

			profile.Tenders = newTenders;
		}

		/// <summary>
		/// Aplica el orden visual de los tipos <b>activos</b> al perfil: primero los activos
		/// reordenados, seguidos de los inactivos del perfil tal como estaban.
		/// </summary>
		public static void ApplyActiveTenderOrder(
			TenderWindowProfile profile,
			IList<TenderWindowTenderItem> orderedActive)
		{
			if (profile == null)
				throw new ArgumentNullException(nameof(profile));
			if (orderedActive == null)
				throw new ArgumentNullException(nameof(orderedActive));

			var inactive = profile.Tenders
				?.Where(t => t != null && !t.Active)
				.Select(t => new TenderWindowTenderItem
				{
					TenderID = t.TenderID,
					TenderType = t.TenderType,
					Name = t.Name,
					IconKey = t.IconKey,
					Active = t.Active
				})
					.ToList() ?? new List<TenderWindowTenderItem>();

			var activeIds = new HashSet<int>();
			var active = new List<TenderWindowTenderItem>();
			foreach (var item in orderedActive.Where(t => t != null && t.TenderID > 0))
			{
				if (!activeIds.Add(item.TenderID))
					continue;
				var copy = Copy(item);
				copy.Active = true;
				active.Add(copy);
			}
			if (profile.Tenders != null)
			{
				foreach (var item in profile.Tenders.Where(t => t != null && t.Active && t.TenderID > 0))
				{
					if (!activeIds.Add(item.TenderID))
						continue;
					var copy = Copy(item);
					copy.Active = true;
					active.Add(copy);
				}
			}

			profile.Tenders = active.Concat(inactive.Where(t => !activeIds.Contains(t.TenderID))).ToList();
		}

		private static TenderWindowTenderItem Copy(TenderWindowTenderItem t)
		{
			return new TenderWindowTenderItem
			{
				TenderID = t.TenderID,
				TenderType = t.TenderType,
				Name = t.Name,
				IconKey = t.IconKey,
				Active = t.Active
			};
		}

		/// <summary>
		/// Lista base de tipos de cobro por defecto.
		/// </summary>
		public static List<TenderWindowTenderItem> CreateDefaultTenders(bool activeByDefault = true)
		{
			return new List<TenderWindowTenderItem>
			{
				new TenderWindowTenderItem { TenderType = 0,  Name = "Efectivo",     IconKey = "Efectivo_U.png",      Active = activeByDefault },
				new TenderWindowTenderItem { TenderType = 2,  Name = "Tarjeta",      IconKey = "visa.png",            Active = activeByDefault },
				new TenderWindowTenderItem { TenderType = 4,  Name = "Cheque",       IconKey = "colors_32x32x32.png", Active = activeByDefault },
				new TenderWindowTenderItem { TenderType = 11, Name = "Fidelity",     IconKey = "club.png",            Active = activeByDefault },
				new TenderWindowTenderItem { TenderType = 5,  Name = "Descuento",    IconKey = "icon-discount.png",   Active = activeByDefault },
				new TenderWindowTenderItem { TenderType = 15, Name = "Online",       IconKey = "paypal.png",          Active = activeByDefault },
				new TenderWindowTenderItem { TenderType = 14, Name = "Plan",         IconKey = "icono-entero3.png",   Active = activeByDefault },
				new TenderWindowTenderItem { TenderType = 7,  Name = "Tickets",      IconKey = "servired.jpg",        Active = activeByDefault },
				new TenderWindowTenderItem { TenderType = 6,  Name = "Trasferencia", IconKey = "colors_32x32x32.png", Active = activeByDefault },
				new TenderWindowTenderItem { TenderType = 8,  Name = "Otro",         IconKey = "colors_32x32x32.png", Active = activeByDefault },
			};
		}

		/// <summary>Crea un perfil nuevo con el catálogo de Sage (todos los tipos inactivos), listo para edición.</summary>
		public TenderWindowProfile CreateDefaultProfile(string profileName)
		{
			return new TenderWindowProfile
			{
				ProfileName = profileName,
				Active = true,
				UseNotesMode = false,
				DefaultKeyboard = Enums.Enums.DefaultKeyboardMode.Numeric,
				Tenders = LoadCatalogFromSage(activeByDefault: false)
			};
		}

		public static string ResolveIconKey(string name, int tenderType)
		{
			string n = (name ?? string.Empty).Trim().ToLowerInvariant();
			if (n.Contains("amex") || n.Contains("américa express") || n.Contains("american express"))
				return "amex.png";
			if (n.Contains("paypal") || n.Contains("bizum"))
				return "paypal.png";
			if (n.Contains("apple") || n.Contains("digital balance") || n.Contains("otro"))
				return GenericIconKey;
			if (n == "retiro" || n.StartsWith("retiro ") || n.Contains("extracción") || n.Contains("extraccion"))
				return GenericIconKey;
			if (n.Contains("descuento"))
				return "icon-discount.png";
			if (n.Contains("cheque") || n.Contains("trasferencia"))
				return "colors_32x32x32.png";
			if (n.Contains("ticket") || n.Contains("tck") || n.Contains("evento") || n.Contains("online") || n.Contains("servired"))
				return "servired.jpg";
			if (n.Contains("fidel") || n.Contains("club"))
				return "club.png";
			if (n.Contains("efectivo") || n.Contains("contado") || n.Contains("cash") || n.Contains("divisa"))
				return "Efectivo_U.png";
			if (n.Contains("visa") || n.Contains("tarjeta") || n.Contains("trj") || n.Contains("mastercard"))
				return "visa.png";
			if (n == "plan" || n.Contains("entero"))
				return "icono-entero3.png";
			switch (tenderType)
			{
				case 0:
				case 1:
					return "Efectivo_U.png";
				case 15:
					return "paypal.png";
				case 14:
					return "icono-entero3.png";
				case 10:
				case 11:
					return "club.png";
				case 7:
					return "servired.jpg";
				case 5:
					return "icon-discount.png";
				case 4:
				case 6:
				case 8:
				case 13:
					return "colors_32x32x32.png";
				default:
					return GenericIconKey;
			}
		}

		public TenderWindowProfileContainer Read(bool offline)
		{
			var container = new TenderWindowProfileContainer();

			if (!offline)
			{
				using (var dt = smartApp.DTO.GetDataTable(TenderWindowCacheQueries.READ_SETTINGS_TENDER, 15))
				{
					if (dt == null || dt.Rows.Count == 0)
						return container;

					var json = dt.Rows[0]["SettingValue"]?.ToString();
					if (string.IsNullOrWhiteSpace(json))
						return container;

					var parsed = JsonConvert.DeserializeObject<TenderWindowProfileContainer>(json, jsonSettings);
					if (parsed == null)
						return container;

					if (parsed.Profiles != null)
						container.Profiles.AddRange(parsed.Profiles);
					if (parsed.Workstations != null)
						container.Workstations.AddRange(parsed.Workstations);
				}
			}
			else
			{
				if (!System.IO.File.Exists(OfflineSettingsFile))
					return container;

				var json = System.IO.File.ReadAllText(OfflineSettingsFile);
				var parsed = JsonConvert.DeserializeObject<TenderWindowProfileContainer>(json, jsonSettings);
				if (parsed?.Profiles != null)
					container.Profiles.AddRange(parsed.Profiles);
				if (parsed?.Workstations != null)
					container.Workstations.AddRange(parsed.Workstations);
			}

			// Sincroniza cada perfil con Sage (nombres e iconos)
			foreach (var p in container.Profiles)
				SynchronizeCatalog(p);

			return container;
		}

		/// <summary>Persiste el contenedor completo en la caché local y, si no es offline, en BD (alta o actualización).</summary>
		public bool SaveContainer(TenderWindowProfileContainer container, bool offline)
		{
			if (container == null)
				throw new ArgumentNullException(nameof(container));
			if (container.Profiles == null)
				container.Profiles = new List<TenderWindowProfile>();
			if (container.Workstations == null)
				container.Workstations = new List<TenderWindowWorkstationAssignment>();

			var json = JsonConvert.SerializeObject(container, jsonSettings);

			try { System.IO.File.WriteAllText(OfflineSettingsFile, json); } catch { if (offline) return false; /* online: best effort cache */ }

			if (offline)
				return true;

			const string settingsKey = TenderWindowCacheQueries.SETTINGS_KEY;

			string sql = Convert.ToInt32(
				smartApp.DTO.ExecuteScalar(
					TenderWindowCacheQueries.COUNT_SETTINGS_TENDER, 15,
					smartApp.DTO.CreateParameter("sKey", settingsKey, DbType.String),
					smartApp.DTO.CreateParameter("ID",   0,            DbType.String))) == 0
				? TenderWindowCacheQueries.INSERT_SETTINGS_TENDER
				: TenderWindowCacheQueries.UPDATE_SETTINGS_TENDER;

			return smartApp.DTO.ExecuteCommandCommandWithAffectedRows(
				   sql, 15,
				   smartApp.DTO.CreateParameter("sKey", settingsKey, DbType.String),
				   smartApp.DTO.CreateParameter("ID",   0,            DbType.String),
				   smartApp.DTO.CreateParameter("sVal", json,        DbType.String)
			   ) > 0;
		}

		/// <summary>Guarda un perfil (por nombre). Crea o reemplaza el perfil en la lista.</summary>
		public bool SaveProfile(TenderWindowProfile profile, bool offline, string previousProfileName = null)
		{
			if (profile == null)
				throw new ArgumentNullException(nameof(profile));
			if (string.IsNullOrWhiteSpace(profile.ProfileName))
				throw new ArgumentException("Profile name is required", nameof(profile));

			SynchronizeCatalog(profile);

			var container = Read(offline);

			if (!string.IsNullOrWhiteSpace(previousProfileName) &&
				!string.Equals(previousProfileName, profile.ProfileName, StringComparison.OrdinalIgnoreCase))
			{
				var renamedProfile = container.Profiles.FirstOrDefault(p => string.Equals(p.ProfileName, previousProfileName, StringComparison.OrdinalIgnoreCase));
				if (renamedProfile != null)
					container.Profiles.Remove(renamedProfile);

				foreach (var ws in container.Workstations.Where(w => string.Equals(w.ProfileName, previousProfileName, StringComparison.OrdinalIgnoreCase)))
					ws.ProfileName = profile.ProfileName;
			}

			var existingProfile = container.Profiles.FirstOrDefault(p => string.Equals(p.ProfileName, profile.ProfileName, StringComparison.OrdinalIgnoreCase));
			if (existingProfile != null)
				container.Profiles.Remove(existingProfile);

			container.Profiles.Add(profile);

			return SaveContainer(container, offline);
		}

		/// <summary>Borra un perfil y sus asignaciones a workstation.</summary>
		public bool DeleteProfile(string profileName, bool offline)
		{
			if (string.IsNullOrWhiteSpace(profileName))
				return false;

			var container = Read(offline);
			var found = container.Profiles.FirstOrDefault(p => string.Equals(p.ProfileName, profileName, StringComparison.OrdinalIgnoreCase));
			if (found == null)
				return false;

			container.Profiles.Remove(found);
			container.Workstations.RemoveAll(w =>
				string.Equals(w.ProfileName, profileName, StringComparison.OrdinalIgnoreCase));

			return SaveContainer(container, offline);
		}

		/// <summary>Resuelve el perfil asignado a una workstation. Devuelve null si no hay asignación.</summary>
		public TenderWindowProfile GetProfileForWorkstation(string workstationID, bool offline)
		{
			if (string.IsNullOrWhiteSpace(workstationID))
				return null;

			// Primero el modo pedido por el caller.
			var primary = ResolveProfileForWorkstation(Read(offline), workstationID);
			if (primary != null)
				return primary;

			// Si offline no tiene perfil para esta caja, prueba online (y viceversa).
			var fallback = ResolveProfileForWorkstation(Read(!offline), workstationID);
			return fallback;
		}

		/// <summary>Asignación workstation → nombre de perfil (null si no hay).</summary>
		public string GetAssignment(string workstationID, bool offline)
		{
			if (string.IsNullOrWhiteSpace(workstationID))
				return null;

			var assignedProfileName = FindWorkstationAssignment(Read(offline), workstationID)?.ProfileName;
			if (assignedProfileName != null)
				return assignedProfileName;

			var fallback = FindWorkstationAssignment(Read(!offline), workstationID);
			return fallback?.ProfileName;
		}

		/// <summary>Asigna (o desasigna con null) un perfil a una workstation.</summary>
		public bool SetAssignment(string workstationID, string profileName, bool offline)
		{
			if (string.IsNullOrWhiteSpace(workstationID))
				throw new ArgumentException("workstationID is required", nameof(workstationID));

			var container = Read(offline);

			// Quita cualquier asignación existente de esta workstation (p.ej. "17" y "0017").
			container.Workstations.RemoveAll(w => WorkstationIdsMatch(w.WorkstationID, workstationID));

			if (!string.IsNullOrWhiteSpace(profileName))
			{
				container.Workstations.Add(new TenderWindowWorkstationAssignment
				{
					WorkstationID = workstationID,
					ProfileName = profileName
				});
			}

			return SaveContainer(container, offline);
		}

		// ------------------------------------------------------------------
		// HELPERS PRIVADOS DE SINCRONIZACIÓN CON SAGE
		// ------------------------------------------------------------------

		/// <summary>
		/// Actualiza el catálogo del perfil contra el catálogo de Sage (nombre e icono
		/// por TenderID). El estado Active se preserva.
		/// </summary>
		private void SynchronizeCatalog(TenderWindowProfile profile)
		{
			if (profile == null)
				return;

			var catalogFromSage = LoadCatalogFromSage(activeByDefault: false);
			var sageByTenderId = new Dictionary<int, TenderWindowTenderItem>();
			foreach (var c in catalogFromSage.Where(c => c != null && c.TenderID > 0))
			{
				sageByTenderId[c.TenderID] = new TenderWindowTenderItem
				{
					TenderID = c.TenderID,
					TenderType = c.TenderType,
					Name = c.Name,
					IconKey = c.IconKey,
					Active = false
				};
			}

			if (profile.Tenders != null)
			{
				foreach (var t in profile.Tenders.Where(t => t != null && t.TenderID > 0))
				{
					if (!sageByTenderId.ContainsKey(t.TenderID))
					{
						// TenderID que ya no está en Sage → se conserva la entrada del perfil.
						sageByTenderId[t.TenderID] = new TenderWindowTenderItem
						{
							TenderID = t.TenderID,
							TenderType = t.TenderType,
							Name = t.Name,
							IconKey = string.IsNullOrWhiteSpace(t.IconKey)
								? ResolveIconKey(t.Name, t.TenderType)
								: t.IconKey,
							Active = false
						};
					}
				}
			}

			if (sageByTenderId.Count == 0)
			{
				if (profile.Tenders == null)
					profile.Tenders = new List<TenderWindowTenderItem>();
				return;
			}

			ApplyCatalogPreservingActive(profile, sageByTenderId.Values
				.OrderBy(t => t.TenderID)
				.ToList());
		}

		/// <summary>
		/// Resuelve el Name de un TenderID desde el catálogo.
		/// Prioriza el idioma por defecto, las entradas sin caja ni sesión y las que tienen descripción.
		/// </summary>
		private static string ResolveCatalogName(List<TenderName> tenders, int tenderID)
		{
			var candidates = tenders.Where(tn => tn != null && tn.TenderID == tenderID).ToList();
			if (candidates.Count == 0)
				return null;

			var best = candidates
				.OrderBy(tn => IsDefaultLanguage(tn.LanguageID) ? 0 : 1)
				.ThenBy(tn => tn.WorkstationID != 0 ? 1 : 0)
				.ThenBy(tn => tn.SessionID != 0 ? 1 : 0)
				.ThenBy(tn => string.IsNullOrWhiteSpace(tn.Description) ? 1 : 0)
				.ThenBy(tn => tn.Description)
				.First();

			return best.Description;
		}

		private static bool IsDefaultLanguage(string language)
		{
			if (string.IsNullOrWhiteSpace(language))
				return false;
			string l = language.Trim().ToUpperInvariant();
			return l == "0" || l == "DESKTOP" || l.StartsWith("DESKTOP");
		}

		/// <summary>
		/// Tipo de cada TenderID según las formas de pago configuradas.
		/// Tabla vacía o error → diccionario vacío.
		/// </summary>
		private Dictionary<int, int> ReadTenderTypesCache()
		{
			var map = new Dictionary<int, int>();
			try
			{
				using (var dt = smartApp.DTO.GetDataTable(
					   TenderWindowCacheQueries.READ_TENDER_TYPES, 15))
				{
					if (dt == null)
						return map;

					foreach (DataRow row in dt.Rows)
					{
						if (row["ObjPaymentMeth_TenderId"] == DBNull.Value)
							continue; // forma de pago sin cobro asociado
						int tid = Convert.ToInt32(row["ObjPaymentMeth_TenderId"]);
						int ty = row["ObjPaymentMeth_PaymentMethId"] == DBNull.Value
							? -1 : Convert.ToInt32(row["ObjPaymentMeth_PaymentMethId"]);
						map[tid] = ty;
					}
				}
			}
			catch
			{
				// error de BD → sin correspondencias
			}

			return map;
		}

		private static TenderWindowProfile ResolveProfileForWorkstation(
			TenderWindowProfileContainer container, string workstationID)
		{
			var assignment = FindWorkstationAssignment(container, workstationID);
			if (assignment == null || string.IsNullOrWhiteSpace(assignment.ProfileName))
				return null;

			return container.Profiles?.FirstOrDefault(p => p != null && p.Active
				&& string.Equals(p.ProfileName?.Trim(), assignment.ProfileName.Trim(), StringComparison.OrdinalIgnoreCase));
		}

		private static TenderWindowWorkstationAssignment FindWorkstationAssignment(
			TenderWindowProfileContainer container, string workstationID)
		{
			if (container?.Workstations == null)
				return null;
			return container.Workstations.FirstOrDefault(w =>
				WorkstationIdsMatch(w?.WorkstationID, workstationID));
		}

		/// <summary>
		/// Compara IDs de workstation como texto o como número ("17" ↔ "0017").
		/// </summary>
		public static bool WorkstationIdsMatch(string left, string right)
		{
			if (string.IsNullOrWhiteSpace(left) || string.IsNullOrWhiteSpace(right))
				return false;
			if (string.Equals(left.Trim(), right.Trim(), StringComparison.OrdinalIgnoreCase))
				return true;
			if (!int.TryParse(left.Trim(), out int a) || !int.TryParse(right.Trim(), out int b))
				return false;
			return a == b;
		}
	}
}
