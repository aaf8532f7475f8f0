/*
 * Flashes a sketch file to an Arduino Uno R3 through the ArduinoUploader library. The
 * three-argument overload runs the two-argument one on a worker task and waits at most the timeout
 * in milliseconds. Timeouts and upload failures both surface as InvalidOperationException carrying
 * a readable message.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ArduinoUploader;
using ArduinoUploader.Hardware;

namespace LT8277.HAL
{
    public class Uploader
    {
        public void Upload(string sketchName, string port)
        {
            try
            {
                var options = new ArduinoSketchUploaderOptions
                              {
                                  ArduinoModel = ArduinoModel.UnoR3, 
                                  FileName = sketchName, 
                                  PortName = port
                              };
                var uploader = new ArduinoSketchUploader(options);
                uploader.UploadSketch();
            }
            catch (Exception e)
            {
                // Any library error is rethrown with only its message kept.
                throw new InvalidOperationException(e.Message);
            }            
        }

        public void Upload(string sketchName, string port, int timeout)
        {
            var task = Task.Run(() =>
                                {
                                    Upload(sketchName, port);
                                });
            bool taskDidNotTimeout;
            try
            {
                // Wait returns false on timeout, and throws AggregateException if the task faulted
                // in time.
                taskDidNotTimeout = task.Wait(timeout);
            }
            catch (AggregateException)
            {
                // A fault counts as finished, so the later check reports the inner message instead
                // of a timeout.
                taskDidNotTimeout = true;
            }
            if (!taskDidNotTimeout)
            {
                // The upload task is not cancelled here and may keep running.
                throw new InvalidOperationException("Failed to upload sketch. Check Linduino connection to " + port);
            }

            if (task.Exception != null)
            {
                // The first inner exception is the InvalidOperationException from the two-argument
                // overload, so its message is passed on.
                throw new InvalidOperationException(task.Exception.InnerExceptions.First().Message ?? string.Empty);
            }
        }
    }
}
