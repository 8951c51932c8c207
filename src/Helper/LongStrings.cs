using System.IO;
using System.Reflection;
using dramenix.Module;

namespace dramenix.Helper
{
    public static class LongStrings
    {
        /// <summary>
        /// The jQuery library, embedded at build time from the npm registry's jquery package.
        /// </summary>
        public static readonly string jquery = ReadResource("dramenix.Helper.jquery.js");

        /// <summary>
        /// On the image results page: a click picks an image, the added button hands its src to pushImageToOutlook.
        /// </summary>
        public static string getImageGrabberScript(string selectImageWarning)
        {
            return @"
(function ($) {
    var pickedSrc = null;
    $('#outlookImageGrabber').remove();
    $('img').off('.outlookGrabber').on('click.outlookGrabber', function (e) {
        e.preventDefault();
        e.stopPropagation();
        $('img').css('outline', '');
        $(this).css('outline', '4px solid #1e90ff');
        pickedSrc = this.src;
    });
    $('<button id=""outlookImageGrabber"">Outlook</button>')
        .css({ position: 'fixed', top: '10px', right: '10px', zIndex: 2147483647, padding: '8px 16px' })
        .on('click', function () {
            if (!pickedSrc) {
                alert(" + HttpClient.jsonSerializer.Serialize(selectImageWarning) + @");
                return;
            }
            eoapi.extInvoke('pushImageToOutlook', [pickedSrc]);
        })
        .appendTo('body');
})(jQuery);";
        }

        /// <summary>
        /// The text of one of this assembly's embedded resources.
        /// </summary>
        internal static string ReadResource(string resourceName)
        {
            using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
