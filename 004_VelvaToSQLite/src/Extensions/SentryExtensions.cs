using NLog;
using VelvaTo.SQLite.Services;
using Sentry;
using System;
using System.Collections.Generic;

namespace VelvaTo.SQLite.Extensions
{
    /// <summary>
    /// Extensões para facilitar o uso do Sentry com o sistema de Logs existente
    /// </summary>
    public static class SentryExtensions
    {
		/// <summary>
		/// Captura uma exceção com contexto completo e envia para o Sentry
		/// </summary>
		/// <param name="logger">Instância do logger</param>
		/// <param name="ex">Exceção a ser capturada</param>
		/// <param name="context">Contexto da execução (IniVars, parâmetros, etc.)</param>
		/// <param name="tags">Tags adicionais para categorização</param>
		public static void CaptureExceptionWithContext(
			this Logger logger, 
			Exception ex, 
			object context, 
			Dictionary<string, object> tags = null)
		{
			if (ex == null) return;

			var sentryService = SentryService.GetInstance();
			
			if (!sentryService.IsInitialized)
			{
				// Se Sentry não estiver configurado, apenas loga normalmente
				logger.Error(ex.Message);
				return;
			}

			try
			{
				// Converte o contexto para Dictionary para enviar ao Sentry
				var contextDict = new Dictionary<string, object>();
				
				if (context != null)
				{
					var properties = context.GetType().GetProperties();
					foreach (var prop in properties)
					{
						try
						{
							var value = prop.GetValue(context);
							contextDict[prop.Name] = value;
						}
						catch
						{
							// Se não conseguir serializar uma propriedade, apenas salva o nome
							contextDict[prop.Name] = "[Unable to serialize]";
						}
					}
				}

				// Envia para o Sentry
				sentryService.CaptureException(ex, SentryLevel.Error, tags, contextDict);

				// Também loga localmente
				logger.Error(ex.Message);
			}
			catch
			{
				// Se falhar ao enviar para Sentry, pelo menos loga localmente
				logger.Error(ex.Message);
			}
		}
		
		/// <summary>
		/// Adiciona um breadcrumb de contexto (ex: estado do IniVars em um momento específico)
		/// </summary>
		/// <param name="sentryService">Instância do SentryService</param>
		/// <param name="message">Mensagem descritiva</param>
		/// <param name="context">Objeto de contexto (será convertido em Dictionary)</param>
		/// <param name="category">Categoria do breadcrumb</param>
		public static void AddBreadcrumbWithContext(
			this SentryService sentryService, 
			string message, 
			object context, 
			string category = "context")
        {
            if (!sentryService.IsInitialized || context == null) return;

			try
			{
				var contextDict = new Dictionary<string, object>();
				var properties = context.GetType().GetProperties();
				foreach (var prop in properties)
				{
					try
					{
						var value = prop.GetValue(context);
						contextDict[prop.Name] = value;
					}
					catch
					{
						contextDict[prop.Name] = "[Unable to serialize]";
					}
				}

                sentryService.AddBreadcrumb(message, category, contextDict, SentryLevel.Info);
            }
			catch
			{
				// Silenciosamente ignora erros ao adicionar breadcrumb
			}
		}
	}
}
