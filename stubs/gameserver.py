#!/usr/bin/env python3
"""Stand-in for the game server (not the real one): listens on 127.0.0.1:8484 and accepts connections.
The launcher only checks that the port takes a TCP connection."""
import socket

with socket.create_server(("127.0.0.1", 8484)) as server:
    while True:
        server.accept()[0].close()
