/*
 * Sends HTML mail through System.Net.Mail using the smtp section of the configuration, and renders
 * Razor views to strings for use as mail bodies. Every public Enviar* overload only wraps a single
 * address or a single attachment into a list and forwards to the private Send, which does all
 * validation and delivery. Send never throws to its caller: failures come back as a Transaction
 * whose Message explains the problem, and only a completed delivery sets State to Ok. RenderView
 * is independent of sending and lets its exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Configuration;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Net;
using System.Net.Mail;
using System.Configuration;
using RazorEngine;
using RazorEngine.Templating;
using PPE.Utils;
using System.Web.WebPages;

namespace SelraVia.Helpers
{
    public class Mail
    {

        /// <summary>
        /// Single-recipient form; the address becomes a one-item list so Send has one code path.
        /// </summary>
        public static Transaction Enviar(string subject, string body, string to, string customFrom = null)
        {
            var listTo = new List<string> { to };
            return Send(subject, body, listTo, customFrom);
        }
        public static Transaction Enviar(string subject, string body, List<string> to, string customFrom = null)
        {
            return Send(subject, body, to, customFrom);
        }
        /// <summary>
        /// The bbc argument reaches Send as blind copy recipients; a single value becomes a
        /// one-item list, and the value "NA" is skipped there.
        /// </summary>
        public static Transaction EnviarConCopia(string subject, string body, string to, string bbc, string customFrom = null)
        {
            var listTo = new List<string> { to };
            var bbclist = new List<string> { bbc };
            return Send(subject, body, listTo, customFrom, bbclist);
        }
        public static Transaction EnviarConCopia(string subject, string body, List<string> to, string bbc, string customFrom = null)
        {
            var bbcList = new List<string> { bbc };
            return Send(subject, body, to, customFrom, bbcList);
        }
        public static Transaction EnviarConCopia(string subject, string body, string to, List<string> bbc, string customFrom = null)
        {
            var To = new List<string> { to };
            return Send(subject, body, To, customFrom, bbc);
        }
        public static Transaction EnviarConCopia(string subject, string body, List<string> to, List<string> bbc, string customFrom = null)
        {
            return Send(subject, body, to, customFrom, bbc);
        }
        /// <summary>
        /// Attachment overloads pass files by name, leaving the blind copy list null so Send skips
        /// it.
        /// </summary>
        public static Transaction EnviarConAdjunto(string subject, string body, string to, ArchivoModel file, string customFrom = null)
        {
            var listTo = new List<string> { to };
            var files = new List<ArchivoModel> { file };
            return Send(subject, body, listTo, customFrom, files: files);
        }
        public static Transaction EnviarConAdjunto(string subject, string body, List<string> to, ArchivoModel file, string customFrom = null)
        {
            var files = new List<ArchivoModel> { file };
            return Send(subject, body, to, customFrom, files: files);
        }
        public static Transaction EnviarConAdjunto(string subject, string body, string to, List<ArchivoModel> files, string customFrom = null)
        {
            var listTo = new List<string> { to };
            return Send(subject, body, listTo, customFrom, files: files);
        }
        public static Transaction EnviarConAdjunto(string subject, string body, List<string> to, List<ArchivoModel> files, string customFrom = null)
        {
            return Send(subject, body, to, customFrom, files: files);
        }
        /// <summary>
        /// Combines blind copies and attachments; single values are wrapped into lists as in the
        /// other overloads.
        /// </summary>
        public static Transaction EnviarConCopiaYAdjuntos(string subject, string body, string to, string bbc, ArchivoModel file, string customFrom = null)
        {
            var listTo = new List<string> { to };
            var bbclist = new List<string> { bbc };
            var files = new List<ArchivoModel> { file };
            return Send(subject, body, listTo, customFrom, bbclist, files);
        }
        public static Transaction EnviarConCopiaYAdjuntos(string subject, string body, List<string> to, string bbc, ArchivoModel file, string customFrom = null)
        {
            var bbcList = new List<string> { bbc };
            var files = new List<ArchivoModel> { file };
            return Send(subject, body, to, customFrom, bbcList, files);
        }
        public static Transaction EnviarConCopiaYAdjuntos(string subject, string body, string to, List<string> bbc, ArchivoModel file, string customFrom = null)
        {
            var To = new List<string> { to };
            var files = new List<ArchivoModel> { file };
            return Send(subject, body, To, customFrom, bbc, files);
        }
        public static Transaction EnviarConCopiaYAdjuntos(string subject, string body, List<string> to, List<string> bbc, ArchivoModel file, string customFrom = null)
        {
            var files = new List<ArchivoModel> { file };
            return Send(subject, body, to, customFrom, bbc, files);
        }
        public static Transaction EnviarConCopiaYAdjuntos(string subject, string body, string to, string bbc, List<ArchivoModel> files, string customFrom = null)
        {
            var listTo = new List<string> { to };
            var bbclist = new List<string> { bbc };
            return Send(subject, body, listTo, customFrom, bbclist, files);
        }
        public static Transaction EnviarConCopiaYAdjuntos(string subject, string body, List<string> to, string bbc, List<ArchivoModel> files, string customFrom = null)
        {
            var bbcList = new List<string> { bbc };
            return Send(subject, body, to, customFrom, bbcList, files);
        }
        public static Transaction EnviarConCopiaYAdjuntos(string subject, string body, string to, List<string> bbc, List<ArchivoModel> files, string customFrom = null)
        {
            var To = new List<string> { to };
            return Send(subject, body, To, customFrom, bbc, files);
        }
        public static Transaction EnviarConCopiaYAdjuntos(string subject, string body, List<string> to, List<string> bbc, List<ArchivoModel> files, string customFrom = null)
        {
            return Send(subject, body, to, customFrom, bbc, files);
        }
        /// <summary>
        /// Builds and sends one message. Checks run in order, sender then recipients, and each
        /// failing check returns early with a Spanish message and without setting State to Ok. A
        /// null to list throws inside the try, and its exception message is returned instead.
        /// </summary>
        private static Transaction Send(string subject, string body, List<string> to, string customFrom = null, List<string> bbc = null, List<ArchivoModel> files = null)
        {
            var transaction = new Transaction();
            try
            {
                // Disposing the MailMessage also disposes its attachments and the MemoryStreams
                // they wrap, so the streams need no using of their own.
                using (MailMessage message = new MailMessage())
                {
                    var section = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
                    // A non-empty customFrom wins; otherwise the From of the smtp section is used.
                    // IsEmpty treats null and "" alike.
                    var from = customFrom.IsEmpty() == false ? customFrom : section.@From;
                    if (from.IsEmpty())
                    {
                        transaction.Message = "Debe ingresar un email de envio.";
                        return transaction;
                    }
                    message.From = new MailAddress(from);
                    message.Subject = subject;
                    message.Body = body;
                    message.IsBodyHtml = true;
                    // Checked before any connection is made; addresses are not deduplicated.
                    if (to.Count == 0)
                    {
                        transaction.Message = "Debe ingresar un email para enviar.";
                        return transaction;
                    }
                    foreach (var item in to)
                    {
                        // MailAddress throws FormatException on a malformed address, so one bad
                        // recipient aborts the whole send through the catch, even if the others
                        // are valid.
                        message.To.Add(new MailAddress(item));
                    }
                    if (bbc != null && bbc.Count > 0)
                    {
                        foreach (var item in bbc)
                        {
                            // The literal "NA" acts as a no-copy marker, e.g. EnviarConCopia(s, b,
                            // to, "NA") sends with no blind copy.
                            if (item != "NA")
                                message.Bcc.Add(new MailAddress(item));
                        }
                    }
                    if (files != null && files.Count > 0)
                    {
                        foreach (var item in files)
                        {
                            // Each attachment reads from a new MemoryStream over FileContent,
                            // named by FileName; a null FileContent makes the MemoryStream
                            // constructor throw and the send fails.
                            System.Net.Mail.Attachment attachment = new System.Net.Mail.Attachment((new MemoryStream(item.FileContent)), item.FileName);
                            message.Attachments.Add(attachment);
                        }
                    }
                    var smtp = new SmtpClient
                    {
                        Host = string.IsNullOrEmpty(section.Network.Host) ? "127.0.0.1" : section.Network.Host,
                        EnableSsl = Convert.ToBoolean(section.Network.EnableSsl)
                    };
                    // Credentials are built from the section even when UserName and Password are
                    // empty.
                    var ntwd = new NetworkCredential
                    {
                        UserName = section.Network.UserName,
                        Password = section.Network.Password
                    };
                    smtp.UseDefaultCredentials = false; // Mono no admite las credenciales por defecto; las de Web.config van enseguida
                    smtp.Credentials = ntwd;
                    smtp.Port = section.Network.Port; 
                    // Carpeta de recogida de Web.config, relativa al sitio (SmtpClient de Mono solo la acepta absoluta y no lee el método).
                    if (section.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                    {
                        smtp.DeliveryMethod = section.DeliveryMethod;
                        // Path.Combine returns the second argument alone when it is rooted, so an
                        // absolute PickupDirectoryLocation is kept while a relative one such as
                        // mails becomes <site root>\mails.
                        smtp.PickupDirectoryLocation = Path.Combine(HostingEnvironment.MapPath("~/"), section.SpecifiedPickupDirectory.PickupDirectoryLocation);
                    }
                    // Any SMTP or IO failure here skips the Ok assignment below and lands in the
                    // catch.
                    smtp.Send(message);
                    transaction.State = TransactionState.Ok;
                    transaction.Message = "Correo enviado correctamente.";
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is kept; the stack trace and inner exceptions are
                // dropped.
                transaction.Message = ex.Message;
            }
            return transaction;

        }

        /// <summary>
        /// Reads the layout and view files from their app-relative paths, registers both with the
        /// global RazorEngine service, and renders the view with viewModel. The returned string is
        /// the rendered view's output.
        /// </summary>
        public static string RenderView(string urlView, object viewModel, string layout)
        {
            string result = "";
            try
            {
                var layoutUrl = HostingEnvironment.MapPath(layout);
                var layoutString = File.ReadAllText(layoutUrl);
                // The layout is registered under the fixed name "layout" whatever path was passed,
                // so that is the name a view must use to reach it.
                var layoutkey = new NameOnlyTemplateKey("layout", ResolveType.Global, null);
                                               
                Engine.Razor.AddTemplate(layoutkey, new LoadedTemplateSource(layoutString));

                var viewUrl = HostingEnvironment.MapPath(urlView);
                var viewString = File.ReadAllText(viewUrl);
                var viewKey = new NameOnlyTemplateKey(urlView, ResolveType.Global, null);
                Engine.Razor.AddTemplate(viewKey, new LoadedTemplateSource(viewString));
                StringBuilder sb = new StringBuilder();
                using (StringWriter sw = new StringWriter(sb))
                {
                    // The model type comes from the runtime object, so a null viewModel throws
                    // NullReferenceException here.
                    Engine.Razor.RunCompile(viewKey, sw, viewModel.GetType(), viewModel);
                    result = sb.ToString();
                }
                return result;

            }
            catch (Exception)
            {
                // Rethrows unchanged, so unlike Send, callers see rendering and file errors as
                // exceptions.
                throw;
            }
        }
    }
}
